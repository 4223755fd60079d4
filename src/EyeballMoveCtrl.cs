/*
 * Gives the eyeball enemy its own copies of the enemy aggro, look-cast and steering handlers,
 * which match EnemyMoveCtrl step for step. Start defers to the base, which looks up the colliders
 * and wires their callbacks. CheckMovement overrides the base version and calls this class's
 * CheckForTarget, which chases the target, tries side directions when blocked, and then emits
 * signals for changed direction vectors.
 */
using System.Collections.Generic;
using System.Linq;
using EntitiesNS;
using Managers;
using SignalBusNS;
using StateMachineNS;
using UnityEngine;

public class EyeballMoveCtrl : EnemyMoveCtrl
{
    public new EyeballEnemyEntity Eyeball => entity as EyeballEnemyEntity;


    protected override void Start()
    {
        base.Start();
    }


    protected virtual void LateUpdate()
    {
    }

    private void OnAggroEnter(Collider2D collider)
    {
        if (!Enemy) return;

        if (Enemy.IsHurting() || Enemy.IsDead()) return;
        // Aggro changes are ignored while the enemy is hurt, dead or attacking.
        if (Enemy.IsAttacking()) return;

        isAggro = true;
        var aggroColCom = aggroBoxCollider.GetComponent<ColliderLayerComp>();
        var otherColCom = collider.GetComponent<ColliderLayerComp>();
        // Only a player collision sets target, but any collider turns isAggro on.
        if (aggroColCom.HasCollision(otherColCom, "player"))
        {
            target = otherColCom.transform;
        }
    }

    private void OnAggroExit(Collider2D collider)
    {
        if (!Enemy) return;

        if (Enemy.IsHurting() || Enemy.IsDead()) return;
        if (Enemy.IsAttacking()) return;

        StateMachine states = Enemy.actionState;
        var actCtrl = Enemy.ActionCtrl as EnemyActionCtrl;

        // target is kept, so steering continues toward the last player seen.
        isAggro = false;
        states.SwitchToState("IDLE");
        actCtrl.isAttacking = false;
    }

    private void OnLookCastEnter(Collider2D collider)
    {
    }

    private void OnLookCastExit(Collider2D collider)
    {
    }

    private void OnLookCastStep(Collider2D collider)
    {
        if (!Enemy) return;

        if (Enemy.IsHurting() || Enemy.IsDead()) return;
        if (Enemy.IsAttacking()) return;
        // Attacks only during aggro, and only against colliders whose own layer list includes
        // player.
        if (!isAggro) return;

        var actCtrl = Enemy.ActionCtrl as EnemyActionCtrl;
        var otherColCom = collider.GetComponent<ColliderLayerComp>();
        var aggroColCom = aggroBoxCollider.GetComponent<ColliderLayerComp>();

        if ((otherColCom && otherColCom.collisionLayers.Contains("player")))
        {
            target = collider.transform;
            // Turns the aggro box's player layer back on after CheckForTarget switched it off for
            // lack of a target.
            aggroColCom.EnableCollisionForLayer("player");
            actCtrl.Attack();
        }
    }

    public override void CheckMovement()
    {
        if (!Enemy) return;
        if (Enemy.IsDead()) return;

        CheckForTarget();

        // Signals carry the old and new values; the old value is updated after emitting, so each
        // change is sent once.
        if (oldFacingDir != facingDir)
        {
            signalBus.Emit("facingDirectionChange", new Dictionary<string, Vector2>
            {
                { "old", oldFacingDir },
                { "new", facingDir }
            });
            oldFacingDir = facingDir;
        }

        if (oldInputDir != inputDir)
        {
            signalBus.Emit("inputDirectionChange", new Dictionary<string, Vector2>
            {
                { "old", oldInputDir },
                { "new", inputDir }
            });
            oldInputDir = inputDir;
        }

        if (oldMotionDir != motionDir)
        {
            signalBus.Emit("motionDirectionChange", new Dictionary<string, Vector2>
            {
                { "old", oldMotionDir },
                { "new", motionDir }
            });
            oldMotionDir = motionDir;
        }
    }
    
    /// <summary>
    /// Hides the base CheckForTarget; CheckMovement in this class calls this copy.
    /// </summary>
    protected virtual void CheckForTarget()
    {
        if (!Enemy) return;

        if (Enemy.IsHurting() || Enemy.IsDead()) return;
        // While the enemy is busy, motionDir and facingDir stay as they were.
        if (Enemy.IsAttacking()) return;

        StateMachine states = Enemy.actionState;
        var actCtrl = Enemy.ActionCtrl;

        var lookColCom = lookCastCollider.GetComponent<ColliderLayerComp>();
        var aggroColCom = aggroBoxCollider.GetComponent<ColliderLayerComp>();
        if (target)
        {
            // A target 3 right and 4 up of the move box gives (0.6, 0.8). The same position gives
            // zero, which leads to IDLE.
            motionDir = (target.position - moveCollider.transform.position).normalized;
        }
        else
        {
            aggroColCom.DisableCollisionForLayer("player");
            motionDir = Vector2.zero;
        }

        if (motionDir != Vector2.zero)
        {
            states.SwitchToState("MOVE");
            facingDir = GameManager.ForceConvertVector(motionDir);
            // For example, movementSpeed 3 with MOV 2 gives a speed of 6.
            movementMultiplier = 1 * Enemy.Stats.MOV;
            float speed = movementSpeed * movementMultiplier;

            // A blocked direct move falls back to GetDirectionNext on one side, then with -1 on
            // the other; facing stays on the original heading.
            var moved = TryMove(motionDir, speed);
            if (!moved)
            {
                Vector2 tangent = GameManager.GetDirectionNext(motionDir);
                moved = TryMove(tangent, speed);
            }

            if (!moved)
            {
                Vector2 tangentOther = GameManager.GetDirectionNext(motionDir, -1);
                moved = TryMove(tangentOther, speed);
            }

            // Audio
            if (moved && moveClip != null)
            {
                // Starts a run sound only when there is none or the last one has stopped.
                if (runAudio == null)
                {
                    runAudio = AudioManager.Instance.Play(moveClip, transform, 0.2f, movementMultiplier);
                }
                else if (runAudio && !runAudio.isPlaying)
                {
                    runAudio = AudioManager.Instance.Play(moveClip, transform, 0.2f, movementMultiplier);
                }
            }
        }
        else if (motionDir == Vector2.zero && states.isCurrentState("MOVE")) states.SwitchToState("IDLE");
    }

    protected virtual void DoDash()
    {
    }

    protected virtual void DoPostDash()
    {
    }
}
