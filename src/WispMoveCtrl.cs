/*
 * Makes the wisp follow an assigned player object each fixed step without collision checks.
 * FixedUpdate skips the step while paused or in a cutscene, otherwise calls CheckMovement, which
 * runs FollowPlayer and then emits old and new direction signals for each changed direction.
 * TryMove moves the kinematic body straight to its new position.
 */
using System.Collections.Generic;
using UnityEngine;

using EntitiesNS;
using VEC2;

public class WispMoveCtrl : BaseMoveCtrl
{
    public GameObject playerToFollow;

    public PatientWispEntity WispEntity => entity as PatientWispEntity;

    /// <summary>
    /// Left empty so the base Start does not run for the wisp.
    /// </summary>
    protected override void Start()
    {
        
    }

    protected override void FixedUpdate()
    {
        if(GameManager.PlayState.isPaused)
            return;

        if(GameManager.PlayState.isCutscene)
            return;

        CheckMovement();
        CheckCollisions();
    }

    public override void CheckMovement()
    {
        FollowPlayer();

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
    
    public virtual void FollowPlayer()
    {
        if(!playerToFollow) return;

        // With no player assigned the wisp keeps its last directions and does not move.
        Vector2 playerPos = playerToFollow.transform.position;

        motionDir = ((Vector2)transform.position).LineTo(playerPos);
        // Facing always equals the motion direction, so a facing change signal comes with every
        // motion change.
        facingDir = motionDir;
        float moveSpd = movementSpeed * movementMultiplier;
        
        TryMove(motionDir, moveSpd);
    }

    public override bool CheckCollisions()
    {
        return true;
    }    

    public override bool TryMove(Vector2 direction, float moveSpd)
    {
        // Only a missing or non-kinematic body makes this return false; there is no cast, so walls
        // do not stop the wisp.
        Rigidbody2D body = entity.KinematicBody;
        
        if(!body || !body.isKinematic) return false;
        float delta = Time.fixedDeltaTime;
        // The step is direction times speed times the fixed step, so speed 5 at 0.02 moves 0.1
        // along a unit direction.
        body.MovePosition(body.position + direction * moveSpd * delta);
        return true;
    }
}
