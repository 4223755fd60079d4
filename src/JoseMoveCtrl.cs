/*
 * Drives the Jose enemy's chase and attack movement each tick. CheckMovement runs CheckForTarget
 * first, which reads the aggro and look colliders, picks a player target, steers toward it and may
 * start a timed lunge that ends in an attack. CheckMovement then emits a change signal with old
 * and new values for each of the facing, input and motion directions that differ from their cached
 * copies. The aggro box's player layer is switched off when no target is held and back on by the
 * look loop, so the two collider passes must stay in this order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

using GameObjectExt;
using StateMachineNS;
using SignalBusNS;
using EntitiesNS;
using VEC2;
using Serializables;

public class JoseMoveCtrl : EnemyMoveCtrl
{
    /// <summary>
    /// Set while a lunge timeout is pending, so later ticks that still see the player do not
    /// schedule a second timeout; the timeout's completion callback clears it just before
    /// attacking.
    /// </summary>
    public bool isPreAttacking; 
    
    public override void CheckMovement()
    {
        if(!Enemy) return;
        if(Enemy.IsDead()) return;

        CheckForTarget(); //needs to check for collisions, thats why it's above 

        // Each cached old value is updated only after its signal is sent, so listeners get the
        // previous direction under "old".
        if(oldFacingDir != facingDir)
        {
            signalBus.Emit("facingDirectionChange",
            new Dictionary<string, Vector2>
            {
                {"old", oldFacingDir},
                {"new", facingDir}
            });
            oldFacingDir = facingDir;
        }

        if(oldInputDir != inputDir)
        {
            signalBus.Emit("inputDirectionChange",
            new Dictionary<string, Vector2>
            {
                {"old", oldInputDir},
                {"new", inputDir}
            });
            oldInputDir = inputDir;
        }

        if(oldMotionDir != motionDir)
        {
            signalBus.Emit("motionDirectionChange",
            new Dictionary<string, Vector2>
            {
                {"old", oldMotionDir},
                {"new", motionDir}
            });
            oldMotionDir = motionDir;
        }
    
    }

    protected override void CheckForTarget()
    {
        if(!Enemy) return;

        StateMachine sm = Enemy.actionState;
        EnemyActionCtrl actionCtrl = Enemy.ActionCtrl as EnemyActionCtrl;

        if(Enemy.IsHurting() || Enemy.IsDead()) return;

        ColliderLayerComp lookColCom = lookCastCollider.GetComponent<ColliderLayerComp>();
        ColliderLayerComp aggroColCom = aggroBoxCollider.GetComponent<ColliderLayerComp>();

        List<Collider2D> lookCollisions = lookColCom.GetCurrentCollisions(lookCastCollider);
        List<Collider2D> aggroCollisions = aggroColCom.GetCurrentCollisions(aggroBoxCollider);

        // Any player in the aggro box becomes the target unless an attack is running; with several
        // player colliders, the last one in the list wins.
        foreach(Collider2D col in aggroCollisions)
        {
            ColliderLayerComp colComp = col.GetComponent<ColliderLayerComp>();
            if(aggroColCom.HasCollision(colComp, "player"))
            {
                if(!Enemy.IsAttacking())
                    target = colComp.transform;
            }
        }

        if(target)
        {
            
            // A target's offset from the move collider, normalized, so a target 3 units right and
            // 4 up gives a motionDir of (0.6, 0.8).
            motionDir = (target.position - moveCollider.transform.position).normalized;
        }
        else
        {
            // With no target, the aggro box stops reporting players until the look loop below
            // re-enables it.
            aggroColCom.DisableCollisionForLayer("player");
            motionDir = Vector2.zero;
        }

        foreach(Collider2D col in lookCollisions)
        {
            ColliderLayerComp colComp = col.GetComponent<ColliderLayerComp>();
            // Any look collision, player or not, turns aggro detection for players back on.
            aggroColCom.EnableCollisionForLayer("player");

            if(Enemy.IsAttacking()) break;
            
            if(lookColCom.HasCollision(colComp, "player"))
            {
                target = colComp.transform;
                // The cast runs along facingDir, not motionDir, so the lunge only starts when the
                // enemy already faces the player within lookingDist.
                List<RaycastHit2D> lookHits = lookColCom.Cast(lookCastCollider, facingDir, lookingDist);

                if(!Enemy.IsAttacking() && lookHits.Count > 0 && !isPreAttacking)
                {
                    isPreAttacking = true;

                    // The per-tick callback moves at twice the normal MOV multiplier for
                    // actionTime, and the completion callback then calls Attack.
                    Enemy.Timer.SetTimeout(delegate
                    {
                        isPreAttacking = false;
                        actionCtrl.Attack();
                    }, delegate(float t)
                    {
                        facingDir = GameManager.ForceConvertVector(motionDir);
                        movementMultiplier = 2 * Enemy.Stats.MOV;
                        float moveSpd = movementSpeed * movementMultiplier;
                        
                        TryMove(motionDir, moveSpd);
                    }, Enemy.ActionCtrl.actionTime, TimeProcessMode.IDLE);
                }
                break;
            }
        }

        // Normal chase runs at 1 times MOV; it is skipped while attacking so it does not fight the
        // lunge movement.
        if(motionDir != Vector2.zero && !Enemy.IsAttacking())
        {
            sm.SwitchToState("MOVE");
            facingDir = GameManager.ForceConvertVector(motionDir);
            movementMultiplier = 1 * Enemy.Stats.MOV;
            float moveSpd = movementSpeed * movementMultiplier;
            
            TryMove(motionDir, moveSpd);
        }
        else if(motionDir == Vector2.zero && sm.isCurrentState("MOVE"))
        {
            sm.SwitchToState("IDLE");
        }

        // With nothing in the aggro box the state is forced to IDLE and the attack flag reset,
        // even right after a MOVE switch above in the same tick.
        if(aggroCollisions.Count <= 0)
        {
            sm.SwitchToState("IDLE");
            actionCtrl.isAttacking = false;
        }

        
    }

}
