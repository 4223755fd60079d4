/*
 * Runs the eyeball enemy's ranged attack. Attack enters ATTACK and fires at most one projectile
 * during the timed phase, then passes through POSTATTACK and a cooldown back to IDLE. The entity's
 * canShoot flag gates the shot and is cleared both after firing and when the attack time ends.
 */
using EntitiesNS;
using SignalBusNS;
using StateMachineNS;
using UnityEngine;

public class EyeballActionCtrl : EnemyActionCtrl
{
    public float blastSpeed = 5;

    public GameObject fireball;

    public new EyeballEnemyEntity Eyeball => entity as EyeballEnemyEntity;


    public override void Attack()
    {
        if (!Eyeball) return;

        StateMachine actionState = Eyeball.actionState;
        if (!actionState.CanSwitchTo("ATTACK") || isAttacking) return;

        actionState.SwitchToState("ATTACK");
        isAttacking = true;

        attackHitBox = null;

        // Acting time
        float atkTime = actionTime;
        // Attack time shrinks with SPD: actionTime 0.6 and SPD 2 give 0.3. SPD 0 keeps the base
        // time and avoids dividing by zero.
        if (Enemy.Stats.SPD != 0)
            atkTime = actionTime / Enemy.Stats.SPD;

        atkTimerInst = Eyeball.Timer.SetTimeout(() =>
        {
            actionState.SwitchToState("POSTATTACK");
            // Cool down time
            float coolDownTime = actionCoolDown;

            Eyeball.canShoot = false;

            if (Enemy.Stats.SPD != 0)
                coolDownTime = actionCoolDown / Enemy.Stats.SPD;

            Enemy.Timer.SetTimeout(() =>
            {
                isAttacking = false;
                actionState.SwitchToState("IDLE");
            }, coolDownTime);
        }, (t) =>
        {
            int dirIndex = GameManager.GetDirectionIndex(GameManager.ForceConvertVector(Enemy.FacingDirection));

            // The step callback does nothing unless canShoot is set; after shooting it clears the
            // flag and force-completes the timer, ending the attack phase early.
            if (!Eyeball.canShoot) return;

            SpawnProjectile();

            // if not loop or single audioclip, stops previous and then play new audio
            if (atkAudio)
            {
                Eyeball.AudioCtrl.StopAudio(atkAudio);
            }

            atkAudio = Eyeball.AudioCtrl.PlayAudio("attack", -1);

            Eyeball.canShoot = false;
            // Recoil pushes the enemy opposite its facing direction for half the attack time.
            Enemy.TryPush(-Enemy.FacingDirection, Enemy.MoveSpeed, atkTime / 2);

            atkTimerInst?.manager?.ForceCompleteInstance(atkTimerInst);
        }, atkTime);
    }


    public virtual void SpawnProjectile()
    {
        var proj = Eyeball.GetProjectile();
        if (!proj) return;

        var projectile = proj.GetComponentInChildren<BlastProjectile>();
        projectile.entitySource = Enemy;
        projectile.MotionDirection = GameManager.ForceConvertVector(Enemy.FacingDirection);
        // For example, SPD 2 and blastSpeed 5 give a speed of 10.
        projectile.MoveSpeed = Enemy.Stats.SPD * blastSpeed;
        projectile.damage = Enemy.Stats.ATK;
        projectile.emotion = Enemy.CurrentEmotion;

        projectile.Alive();

        // The projectile is placed at the fireball object's position after Alive and just before
        // it is activated.
        projectile.transform.position = fireball.transform.position;
        proj.SetActive(true);

        GameManager.Timer.SetTimeout(() =>
        {
            // Ends the projectile after lifeTime unless it is already dead.
            if (!projectile.isDead) projectile.Die();
        }, projectile.lifeTime);
    }
}
