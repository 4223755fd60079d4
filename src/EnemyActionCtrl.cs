/*
 * Base enemy combat controller. Attack runs an SPD-scaled ATTACK phase on the fixed timer. On each
 * step it damages overlapping player hurt boxes that belong to a non-enemy damageable and lunges
 * toward the target. It then holds POSTATTACK for the scaled cooldown before returning to IDLE.
 * Block and UnBlock toggle a guard box chosen by facing direction. TakeBlock turns a hit taken
 * while blocking into an SP cost or reduced damage.
 */
using UnityEngine;
using StateMachineNS;
using Managers;
using EntitiesNS;
using GameObjectExt;

public class EnemyActionCtrl : BaseActionCtrl {
	/// <summary>
	/// Attack stores the running attack timer here so other methods, such as a subclass's early
	/// firing, can reach it.
	/// </summary>
	protected TimerInstance atkTimerInst;
	public BaseEnemyEntity Enemy {
		get { return entity as BaseEnemyEntity; }
	}

	public Collider2D[] attackHitBoxes = new Collider2D[0];
	public Collider2D attackHitBox;
	public Collider2D blockHitBox;
	public bool isAttacking = false;
	public bool canAttack = true;
	public bool canBeHurt = false;
	public AudioSource atkAudio;
	public AudioSource hitAudio;
	public AudioClip[] atkClip;
	public AudioClip hitClip;
	public float hurtTime = 1;
	public float postHurtTime = 2;
	public float hurtFadeAlpha = 0.5f;

	public override void CheckActions() {
		if (GameManager.PlayState.isPaused) { return; }
		if (GameManager.PlayState.isCutscene) { return; }
	}

	public virtual void Attack() {
		if (!Enemy) { return; }
		if (Enemy.IsAttacking()) { return; }
		StateMachine actionState = Enemy.actionState;
		if (Enemy.IsHurting()) { return; }
		if (!actionState.CanSwitchTo("ATTACK") || isAttacking) { return; }

		actionState.SwitchToState("ATTACK");
		isAttacking = true;
		int dirInd = GameManager.GetDirectionIndex(
			GameManager.ForceConvertVector(Enemy.FacingDirection));
		attackHitBox = null;
		float attackTime = actionTime;
		if (Enemy.Stats.SPD != 0) { attackTime = actionTime / Enemy.Stats.SPD; }

		// atkClip must not be empty: the integer Random.Range excludes its maximum, so the index
		// runs from 0 to Length - 1.
		int index = Random.Range(0, atkClip.Length);
		atkAudio = AudioManager.Instance.Play(atkClip[index], transform);

		atkTimerInst = Enemy.Timer.SetTimeout(() => {
			actionState.SwitchToState("POSTATTACK");
			float postAtkTime = actionCoolDown;
			if (Enemy.Stats.SPD != 0) { postAtkTime = actionCoolDown / Enemy.Stats.SPD; }

			Enemy.Timer.SetTimeout(() => {
				isAttacking = false;
				actionState.SwitchToState("IDLE");
			}, postAtkTime, TimeProcessMode.IDLE);
		}, (t) => {
			foreach (Collider2D hitBox in attackHitBoxes) {
				// Each step searches again for the first active hit box. If none is active,
				// attackHitBox keeps its previous value, which is null at the start of the attack.
				if (hitBox.gameObject.activeSelf) {
					attackHitBox = hitBox;
					break;
				}
			}
			ColliderLayerComp comp = attackHitBox?.GetComponent<ColliderLayerComp>();
			Vector2 motionDir = Enemy.MotionDirection;
			EnemyMoveCtrl moveCtrl = Enemy.MoveCtrl as EnemyMoveCtrl;
			// Without a hit box component or a target, no damage is checked and the lunge follows
			// the enemy's current motion direction.
			if (comp && moveCtrl.target) {
				comp.isEnabled = true;
				motionDir = (moveCtrl.target.position - comp.transform.position).normalized;
				var collisions = comp.GetCurrentCollisions(attackHitBox);
				foreach (var c in collisions) {
					ColliderLayerComp otherComp = c.GetComponent<ColliderLayerComp>();
					if (!otherComp) { continue; }
					// Only colliders that collide on the player or hurtbox layer count, and the
					// attacker itself and other enemies are skipped below.
					if (!comp.HasCollision(otherComp, new string[] { "player", "hurtbox" })) { continue; }
					var other = c.GetComponentInAncestors<IDamageable>();
					if (other == null || other == entity || other is BaseEnemyEntity) {
						continue;
					}
					float attackDamage = Enemy.Stats.ATK;
					// The same target is tested on every fixed step of the attack, so whether
					// repeat hits land depends on TryAttack.
					if (Enemy.TryAttack(other, attackDamage, Enemy.FacingDirection)) {
						hitAudio = AudioManager.Instance.Play(hitClip, transform);
						VFXManager vfxManager = GameObject.FindAnyObjectByType<VFXManager>();
						int emotionIndex = GameManager.GetEmotionIndex(Enemy.CurrentEmotion);
						// Random.Range(0, 2) picks palette 0 or 1, and the emotion index picks the
						// color within it.
						Color emotColor = GameManager.ColorPalettes.palettes[Random.Range(0, 2)][emotionIndex];
						vfxManager?.SpawnVFX("slash", other.HurtBox.transform.position,
							UnityEngine.Random.Range(0f, 360f), emotColor);
					}
				}
			}

			float easedT = Easing.Quadratic.Out(t);
			// The lunge speed rises from 0.1 at t = 0 to MoveSpeed at t = 1, eased by
			// Quadratic.Out.
			float vel = Mathf.Lerp(0.1f, Enemy.MoveSpeed, easedT);
			Enemy.MoveCtrl.TryMove(motionDir, vel);
		}, attackTime, TimeProcessMode.FIXED);
	}

	public virtual void Block() {
		if (!Enemy) { return; }
		StateMachine actionState = Enemy.actionState;
		if (!actionState.CanSwitchTo("BLOCK") || actionState.isCurrentState("BLOCK")) { return; }

		actionState.SwitchToState("BLOCK");

		Collider2D[] hitBoxes = Enemy.GuardBoxes;
		blockHitBox = null;
		// Top, top-right, right and top-left use guard box 1, while bottom, bottom-right,
		// bottom-left and left use guard box 0, so GuardBoxes needs two entries.
		switch (GameManager.GetDirectionIndex(Enemy.FacingDirection)) {
			case GameManager.DIR_IND_TOP:
			case GameManager.DIR_IND_TOP_RIGHT:
			case GameManager.DIR_IND_RIGHT:
			case GameManager.DIR_IND_TOP_LEFT:
				blockHitBox = hitBoxes[1];
				break;
			case GameManager.DIR_IND_BOTTOM:
			case GameManager.DIR_IND_BOTTOM_RIGHT:
			case GameManager.DIR_IND_BOTTOM_LEFT:
			case GameManager.DIR_IND_LEFT:
				blockHitBox = hitBoxes[0];
				break;
			default:
				blockHitBox = null;
				break;
		}

		if (blockHitBox) {
			blockHitBox.enabled = true;
			blockHitBox.gameObject.SetActive(true);
		}
	}

	public virtual void UnBlock() {
		if (!Enemy) { return; }
		StateMachine actionState = Enemy.actionState;
		// UnBlock acts only in the BLOCK state and leaves any other state unchanged.
		if (!actionState.isCurrentState("BLOCK")) { return; }

		if (blockHitBox) { blockHitBox.gameObject.SetActive(false); }
		actionState.SwitchToState("IDLE");
	}

	public virtual bool TakeBlock(float dmg) {
		if (!Enemy) { return false; }
		StateMachine actionState = Enemy.actionState;
		BaseEnemyEntity.EnemyStats stats = Enemy.Stats as BaseEnemyEntity.EnemyStats;
		if (stats == null) { return false; }
		if (actionState.isCurrentState("BLOCK")) {
			float useSP = stats.SP_USE;
			// The SP cost is divided by DEF: SP_USE 10 at DEF 2 costs 5 SP, and DEF 0 costs the
			// full SP_USE.
			if (stats.DEF != 0) { useSP = stats.SP_USE / stats.DEF; }
			if (stats.SP >= useSP) {
				stats.SP -= useSP; // "parry"
			} else {
				// Without enough SP for a parry, the hit is still reduced: 20 damage at DEF 2
				// deals 5, and at DEF 0 it deals 10.
				Enemy.Hurt(stats.DEF != 0 ? dmg / (2 * stats.DEF) : dmg / 2);
			}
			// Returns true whenever the enemy is blocking, whether the hit was parried or only
			// reduced. False means the hit was not blocked.
			return true;
		}
		return false;
	}
}
