/*
 * Runs a melee lunge for the Jose enemy. Attack enters ATTACK and starts a fixed-step timer whose
 * step callback moves the enemy toward its chase target while checking the active hitbox for the
 * player. When the timer ends, the enemy enters POSTATTACK and plays the attack sound. After a
 * cooldown it clears the move controller's target and returns to IDLE.
 */
using EntitiesNS;
using GameObjectExt;
using StateMachineNS;
using UnityEngine;

public class JoseActionCtrl : EnemyActionCtrl
{
    public override void Attack()
    {
        if (!Enemy) return;
        if (Enemy.IsAttacking()) return;
        StateMachine actionState = Enemy.actionState;
        if (Enemy.IsHurting()) return;
        if (!actionState.CanSwitchTo("ATTACK") || isAttacking) return;

        actionState.SwitchToState("ATTACK");
        isAttacking = true;

        int dirIndex = GameManager.GetDirectionIndex(GameManager.ForceConvertVector(Enemy.FacingDirection));

        attackHitBox = null;

        // Acting time
        float atkTime = actionTime;
        // SPD scales the lunge time: actionTime 0.8 and SPD 2 give 0.4, while SPD 0 keeps 0.8.
        if (Enemy.Stats.SPD != 0)
            atkTime = actionTime / Enemy.Stats.SPD;
        var enemyMoveCtrl = Enemy.MoveCtrl as EnemyMoveCtrl;

        atkTimerInst = Enemy.Timer.SetTimeout(() =>
        {
            actionState.SwitchToState("POSTATTACK");



            // if not loop or single audioclip, stops previous and then play new audio
            if (atkAudio)
            {
                Enemy.AudioCtrl.StopAudio(atkAudio);
            }

            atkAudio = Enemy.AudioCtrl.PlayAudio("attack", -1);
            atkAudio.loop = false;

            // Cool down time
            float coolDownTime = actionCoolDown;
            if (Enemy.Stats.SPD != 0)
                coolDownTime = actionCoolDown / Enemy.Stats.SPD;

            Enemy.Timer.SetTimeout(() =>
            {
                // Clearing the target stops the move controller from chasing until aggro or the
                // look cast sets a new one.
                enemyMoveCtrl.target = null;
                isAttacking = false;
                actionState.SwitchToState("IDLE");
            }, coolDownTime);
        }, (t) =>
        {
            // Uses the first active hitbox. If none is active on a tick, attackHitBox keeps the
            // value from an earlier tick, or stays null from the reset in Attack.
            foreach (Collider2D c in attackHitBoxes)
            {
                if (c.gameObject.activeSelf)
                {
                    attackHitBox = c;
                    break;
                }
            }

            var attackHitBoxCol = attackHitBox?.GetComponent<ColliderLayerComp>();
            var moveDir = Enemy.MotionDirection;


            // Without a hitbox or a target, no hit is checked and the lunge follows the current
            // motion direction.
            if (attackHitBoxCol && enemyMoveCtrl.target)
            {
                attackHitBoxCol.isEnabled = true;

                moveDir = (enemyMoveCtrl.target.position - attackHitBoxCol.transform.position).normalized;
                foreach (Collider2D c in attackHitBoxCol.GetCurrentCollisions(attackHitBox))
                {
                    print($"coll: {c}");
                    ColliderLayerComp cc = c.GetComponent<ColliderLayerComp>();
                    if (cc && attackHitBoxCol.HasCollision(cc, "player", "hurtbox"))
                    {
                        IDamageable target = c.GetComponentInAncestors<IDamageable>();
                        // Skips the enemy itself and any other enemy, so only damageables that are
                        // not enemies are hit.
                        if (target != null && target != entity && target is not BaseEnemyEntity)
                        {
                            float atk = Enemy.Stats.ATK;
                            if (Enemy.TryAttack(target, atk, Enemy.FacingDirection))
                            {

                                // if not loop or single audioclip, stops previous and then play new audio
                                if (atkAudio)
                                {
                                    Enemy.AudioCtrl.StopAudio(atkAudio);
                                }

                                atkAudio = Enemy.AudioCtrl.PlayAudio("hit", -1);
                                var vfxManager = FindAnyObjectByType<VFXManager>();

                                int emotionIndex = GameManager.GetEmotionIndex(Enemy.CurrentEmotion);
                                // Integer Random.Range excludes 2, so palette 0 or 1 is picked.
                                var colors = GameManager.ColorPalettes.palettes[Random.Range(0, 2)];
                                Color color = colors[emotionIndex];

                                vfxManager?.SpawnVFX("slash", target.HurtBox.transform.position, Random.Range(0f, 360f), color);
                            }
                        }
                    }
                }
            }

            float easedT = Easing.Quadratic.Out(t);

            // Mathf.Lerp clamps easedT, keeping the speed between 0.1 and MoveSpeed; easedT 0.5
            // with MoveSpeed 4 gives 2.05.
            float moveSpeed = Mathf.Lerp(0.1f, Enemy.MoveSpeed, easedT);

            Enemy.MoveCtrl.TryMove(moveDir, moveSpeed);
        }, atkTime, TimeProcessMode.FIXED);
    }
}
