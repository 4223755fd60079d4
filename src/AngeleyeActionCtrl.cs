/*
 * Runs the angel-eye boss's attack cycle. Attack moves the action state machine from ATTACK to
 * POSTATTACK and back to IDLE on two chained timeouts, and both timeouts get shorter as SPD rises.
 * SpawnLaser clones the fireball template as a BlastRay aimed from this object away from the move
 * controller's target. It then passes the pending attack timer to its manager's
 * ForceCompleteInstance.
 */
using UnityEngine;
using Serializables;
using StateMachineNS;
using VEC2;

public class AngeleyeActionCtrl : EnemyActionCtrl {
	public float blastSpeed = 5;
	public GameObject fireball;
	public AngelBossEntity Angel {
		get { return entity as AngelBossEntity; }
	}

	public override void Attack() {
		if (!Angel) { return; }
		StateMachine actionState = Angel.actionState;
		if (isAttacking) { return; }

		actionState.SwitchToState("ATTACK");
		isAttacking = true;
		attackHitBox = null;
		float attackTime = actionTime;
		// Example: actionTime 2 at SPD 4 gives a 0.5 second attack. SPD 0 keeps the unscaled time
		// and avoids dividing by zero.
		if (Enemy.Stats.SPD != 0) { attackTime = actionTime / Enemy.Stats.SPD; }

		atkTimerInst = Angel.Timer.SetTimeout(() => {
			actionState.SwitchToState("POSTATTACK");
			float postAtkTime = actionCoolDown;
			Angel.canShoot = false;
			if (Enemy.Stats.SPD != 0) { postAtkTime = actionCoolDown / Enemy.Stats.SPD; }

			Enemy.Timer.SetTimeout(() => {
				isAttacking = false;
				actionState.SwitchToState("IDLE");
			}, postAtkTime, TimeProcessMode.IDLE);
		}, (t) => {
		}, attackTime, TimeProcessMode.IDLE);
	}

	public virtual void SpawnLaser() {
		GameObject newFireball = Instantiate(fireball);
		if (!newFireball) { return; }
		AngeleyeMoveCtrl angelMoveCtrl = Angel.MoveCtrl as AngeleyeMoveCtrl;

		var angelEye = GameObject.Find("AngelEye");

		newFireball.transform.SetParent(angelEye.transform.parent);

		BlastRay ray = newFireball.GetComponentInChildren<BlastRay>();
		// The vector runs from the target toward this object, and its Angle() sets the z rotation
		// applied below.
		ray.rotation = transform.position - angelMoveCtrl.target.position;
		ray.spread = Enemy.Stats.SPD * blastSpeed;
		ray.atkPower *= Enemy.Stats.ATK;
		ray.emotion = Enemy.CurrentEmotion;
		ray.isDead = false;

		Quaternion currAngle = ray.transform.rotation;
		ray.transform.Rotate(new Vector3(0, 0, ray.rotation.Angle()));
		ray.transform.position = fireball.transform.position;
		// The ray starts at zero x and y scale. Its spread is SPD times blastSpeed, so SPD 2 with
		// blastSpeed 5 gives 10.
		ray.transform.localScale = new Vector3(0, 0, 1);
		newFireball.SetActive(true);

		// The null-conditionals let this run even when no attack timer was set or the timer has no
		// manager.
		atkTimerInst?.manager?.ForceCompleteInstance(atkTimerInst);
	}
}
