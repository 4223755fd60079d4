/*
 * Makes the brainy enemy attack by exploding. After an SPD-scaled delay it calls Explode, and
 * after an SPD-scaled cooldown it clears isAttacking. Nothing here moves the state out of ATTACK.
 */
using StateMachineNS;

public class BrainyActionCtrl : EnemyActionCtrl {
	public BrainyEnemyEntity Brainy {
		get { return entity as BrainyEnemyEntity; }
	}

	public override void Attack() {
		if (!Brainy) { return; }
		// Once isExploded is set, Attack does nothing.
		if (Brainy.isExploded) { return; }
		StateMachine actionState = Brainy.actionState;
		if (!actionState.CanSwitchTo("ATTACK") || isAttacking) { return; }

		actionState.SwitchToState("ATTACK");
		isAttacking = true;
		attackHitBox = null;
		float attackTime = actionTime;
		if (Enemy.Stats.SPD != 0) { attackTime = actionTime / Enemy.Stats.SPD; }

		atkTimerInst = Brainy.Timer.SetTimeout(() => {
			float postAtkTime = actionCoolDown;
			if (Enemy.Stats.SPD != 0) { postAtkTime = actionCoolDown / Enemy.Stats.SPD; }

			Brainy.Explode();
			Enemy.Timer.SetTimeout(() => {
				isAttacking = false;
			}, postAtkTime, TimeProcessMode.IDLE);
		}, attackTime, TimeProcessMode.IDLE);
	}
}
