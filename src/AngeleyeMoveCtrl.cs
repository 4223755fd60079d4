/*
 * Steers the angel-eye boss toward a player and triggers its attack. Start wires the collider
 * callbacks. Entering the aggro box sets isAggro and possibly target, and leaving it resets the
 * boss to IDLE. While the boss is aggroed, each look-cast step that sees a player-layer collider
 * starts an anticipation timeout. That timeout slows the boss to a stop and then calls Attack on
 * the action controller. CheckMovement aims motionDir at the target through CheckForTarget and
 * emits one signal for each facing, input or motion direction that changed.
 */
using System.Linq;
using UnityEngine;
using Serializables;
using System.Collections.Generic;
using StateMachineNS;

public class AngeleyeMoveCtrl : EnemyMoveCtrl {
	public bool isAnticipating = false;
	public AngelBossEntity Angel {
		get { return entity as AngelBossEntity; }
	}
	protected override void Start() {
		if (!Enemy) { return; }
		// Each lookup takes the first collider on its layer, so every one of the three layers
		// needs at least one collider.
		moveCollider = Enemy.CollisionCtrl.GetCollidersWithLayer("movebox")[0];
		aggroBoxCollider = Enemy.CollisionCtrl.GetCollidersWithLayer("aggrobox")[0];
		lookCastCollider = Enemy.CollisionCtrl.GetCollidersWithLayer("lookcast")[0];

		ColliderLayerComp moveBoxColLayerComp = moveCollider.GetComponent<ColliderLayerComp>();
		ColliderLayerComp lookCastColLayerComp = lookCastCollider.GetComponent<ColliderLayerComp>();
		ColliderLayerComp aggroBoxColLayerComp = aggroBoxCollider.GetComponent<ColliderLayerComp>();

		aggroBoxColLayerComp.OnDetectCollisionEnter(OnAggroEnter);
		aggroBoxColLayerComp.OnDetectCollisionExit(OnAggroExit);
		lookCastColLayerComp.OnDetectCollisionStep(OnLookCastStep);
		moveBoxColLayerComp.OnDetectCollisionEnter(OnDetectColliderEnter);
		moveBoxColLayerComp.OnDetectCollisionStep(OnDetectColliderStep);
		moveBoxColLayerComp.OnDetectCollisionExit(OnDetectColliderExit);
	}

	void OnAggroEnter(Collider2D collider) {
		if (!Enemy) { return; }
		// Aggro changes are ignored while the enemy is hurt, dead or attacking.
		if (Enemy.IsHurting() || Enemy.IsDead()) { return; }
		if (Enemy.IsAttacking()) { return; }

		isAggro = true;
		ColliderLayerComp aggroBoxColLayerComp = aggroBoxCollider.GetComponent<ColliderLayerComp>();
		ColliderLayerComp aggroColLayerComp = collider.GetComponent<ColliderLayerComp>();

		// isAggro is set for any entering collider. The target is replaced only when the aggro box
		// reports a collision with it on the player layer.
		if (aggroBoxColLayerComp.HasCollision(aggroColLayerComp, new string[] { "player" } )) {
			target = aggroColLayerComp.transform;
		}
	}

	void OnAggroExit(Collider2D collider) {
		if (!Enemy) { return; }
		if (Enemy.IsHurting() || Enemy.IsDead()) { return; }
		if (Enemy.IsAttacking()) { return; }

		StateMachine actionState = Enemy.actionState;
		EnemyActionCtrl actionCtrl = Enemy.ActionCtrl as EnemyActionCtrl;
		isAggro = false;
		// Leaving aggro forces IDLE and clears the action controller's isAttacking flag, but the
		// target is kept.
		actionState.SwitchToState("IDLE");
		actionCtrl.isAttacking = false;
	}

	void OnLookCastEnter(Collider2D collider) {

	}

	void OnLookCastExit(Collider2D collider) {

	}

	void OnLookCastStep(Collider2D collider) {
		if (!Enemy) { return; }
		if (Enemy.IsHurting() || Enemy.IsDead()) { return; }
		if (Enemy.IsAttacking()) { return; }
		if (!isAggro) { return; }
		// The timer's step callback sets isAnticipating, which blocks further look-cast starts
		// until the timeout's completion clears it.
		if (isAnticipating) { return; }

		EnemyActionCtrl actionCtrl = Enemy.ActionCtrl as EnemyActionCtrl;
		ColliderLayerComp colliderLayerComp = collider.GetComponent<ColliderLayerComp>();
		ColliderLayerComp aggroBoxColLayerComp = aggroBoxCollider.GetComponent<ColliderLayerComp>();

		if (colliderLayerComp && colliderLayerComp.collisionLayers.Contains("player")) {
			target = collider.transform;
			// Enabling the player layer here pairs with CheckForTarget, which disables it whenever
			// target is null.
			aggroBoxColLayerComp.EnableCollisionForLayer("player");

			// The anticipation lasts the action controller's unscaled actionTime, then calls
			// Attack.
			Angel.Timer.SetTimeout(() => {
				isAnticipating = false;
				actionCtrl.Attack();
			}, (t) => {
				// Speed falls linearly to zero. With movementSpeed 3 and multiplier 1, t = 0.25
				// gives 2.25 and t = 1 gives 0.
				float motionSpeed = movementSpeed * movementMultiplier * (1 - t);
				TryMove(motionDir, motionSpeed);
				isAnticipating = true;
			}, actionCtrl.actionTime, TimeProcessMode.IDLE);
		}
	}

	public override void CheckMovement() {
		if (!Enemy) { return; }
		if (Enemy.IsDead()) { return; }

		CheckForTarget();

		// Each old value is updated only after its signal is emitted, so listeners receive both
		// directions and each change fires once.
		if (oldFacingDir != facingDir) {
			signalBus.Emit("facingDirectionChange", new Dictionary<string, Vector2>() {
				{ "old", oldFacingDir }, { "new", facingDir }
			});
			oldFacingDir = facingDir;
		}
		if (oldInputDir != inputDir) {
			signalBus.Emit("inputDirectionChange", new Dictionary<string, Vector2>() {
				{ "old", oldInputDir }, { "new", inputDir }
			});
			oldInputDir = inputDir;
		}
		if (oldMotionDir != motionDir) {
			signalBus.Emit("motionDirectionChange", new Dictionary<string, Vector2>() {
				{ "old", oldMotionDir }, { "new", motionDir }
			});
			oldMotionDir = motionDir;
		}
	}

	protected override void CheckForTarget() {
		if (!Enemy) { return; }
		if (Enemy.IsHurting() || Enemy.IsDead()) { return; }
		// While the enemy is hurt, dead or attacking, motionDir and facingDir keep their last
		// values.
		if (Enemy.IsAttacking()) { return; }
		StateMachine enemyState = Enemy.actionState;
		EnemyActionCtrl enemyAction = Enemy.ActionCtrl as EnemyActionCtrl;
		ColliderLayerComp lookCastColLayerComp = lookCastCollider.GetComponent<ColliderLayerComp>();
		ColliderLayerComp aggroBoxColLayerComp = aggroBoxCollider.GetComponent<ColliderLayerComp>();

		if (target) {
			// motionDir is the unit vector from the move collider to the target, or zero when
			// there is no target.
			motionDir = (target.position - moveCollider.transform.position).normalized;
		} else {
			aggroBoxColLayerComp.DisableCollisionForLayer("player");
			motionDir = Vector2.zero;
		}

		facingDir = GameManager.ForceConvertVector(motionDir);
	}

	protected virtual void DoDash() {

	}

	protected virtual void DoPostDash() {

	}
}
