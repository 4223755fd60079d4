/*
 * Moves the character on each physics step from the Move and Dash input actions, and keeps the
 * action state machine's movement states in step with it. CheckMovement runs from FixedUpdate
 * unless the game is paused or a cutscene plays. It reads input, picks a speed multiplier from the
 * current state, tries the move with two neighbouring-direction fallbacks and handles the running
 * sound. It then updates the canMove and canDash flags and emits signals when the facing, input or
 * motion direction changes. A dash starts from PREDASH and runs DoDash and then DoPostDash on
 * fixed-mode timers, ending in RUN or IDLE. TryMove also drives the attack lunge in
 * EllieActionCtrl.
 */
using EntitiesNS;
using GameObjectExt;
using PlayerInputsNS;
using StateMachineNS;
using UnityEngine;
using System.Collections.Generic;
using yaSingleton;
using Managers;

public class EllieMoveCtrl : BaseMoveCtrl
{
    public EllieEntity Ellie => entity as EllieEntity;
    /// <summary>
    /// Looked up on every access; null when no moveCollider is set, which the callers below handle
    /// with ?. .
    /// </summary>
    public ColliderLayerComp moveColliderComp
    {
        get
        {
            if (moveCollider)
            {
                return moveCollider.GetComponent<ColliderLayerComp>();
            }
            return null;
        }
    }

    public AudioSource runAudio;
    public AudioClip runClip;
    public AudioClip dashClip;

    /// <summary>
    /// Requires moveCollider to carry a ColliderLayerComp; its enter, step and exit callbacks are
    /// forwarded to the base handlers.
    /// </summary>
    protected override void Start()
    {
        var colliderComp = moveCollider.GetComponent<ColliderLayerComp>();
        colliderComp.OnDetectCollisionEnter((Collider2D col) => OnDetectColliderEnter(col));
        colliderComp.OnDetectCollisionStep((Collider2D col) => OnDetectColliderStep(col));
        colliderComp.OnDetectCollisionExit((Collider2D col) => OnDetectColliderExit(col));
    }
    protected virtual void LateUpdate()
    {
    }
    protected override void FixedUpdate()
    {
        if (GameManager.PlayState.isPaused) return;
        if (GameManager.PlayState.isCutscene) return;

        CheckMovement();
    }

    public override void CheckMovement()
    {
        if (!Ellie) return;
        var inputCtrl = Ellie.InputCtrl;
        var actionState = Ellie.actionState;

        // In HURT, DEAD and BREATHE the whole step is skipped, including the flag updates and
        // direction-change signals below.
        if (actionState.isCurrentState("HURT")) return;
        if (actionState.isCurrentState("DEAD")) return;
        if (actionState.isCurrentState("BREATHE")) return;

        // handle motion
        var move = Ellie.InputCtrl.GetInputAction("Move");
        if (move != null)
        {
            inputDir = move.Get<Vector2>();
            ConvertMotionDir(inputDir);
        }
        else
        {
            inputDir = Vector2.zero;
        }

        // handle dash
        var dash = Ellie.InputCtrl.GetInputAction("Dash");
        if (dash != null)
        {
            inputDash = dash.IsPressed();
        }
        else
        {
            inputDash = false;
        }

        // While dashing, collision with the "entity" target is switched off so the dash passes
        // through other entities. Every object tagged RunningAudio, which is the footstep source
        // set below, is destroyed.
        if (Ellie.actionState.isCurrentState("DASH"))
        {
            moveColliderComp?.DisableCollisionForTarget("entity");
            GameObject[] objlist = GameObject.FindGameObjectsWithTag("RunningAudio");
            foreach (GameObject obj in objlist)
            {
                GameObject.Destroy(obj);
            }
        }
        else
        {
            moveColliderComp?.EnableCollisionForTarget("entity");
        }

        // move entity
        if (motionDir != Vector2.zero && canMove)
        {
            // A dash needs PREDASH, a direction and dash held. SP must cover SP_USE, but it is
            // deducted only when preference "spUse" is "yes"; without enough SP the character runs
            // instead.
            if (actionState.isCurrentState("PREDASH") && inputDir != Vector2.zero && inputDash) // set state to dash
            {
                var sp_use = (Ellie.Stats as EllieEntity.EllieStats).SP_USE;
                if (Ellie.Stats.SP >= sp_use)
                {
                    if (PlayerPrefs.HasKey("spUse") && PlayerPrefs.GetString("spUse") == "yes")
                    {
                        Ellie.Stats.SP -= sp_use;
                    }
                    DoDash();
                }
                else
                {
                    actionState.SwitchToState("RUN");
                }
            }

            // check if current action state has a movement multiplier


            var currentState = actionState.CurrentState?.name;
            // Example with MOV 1.2: RUN moves at 1.2, while ATTACK, POSTATTACK and BLOCK move at
            // 0.12. In other states, input switches to RUN; with no input, the previous multiplier
            // stays.
            switch (currentState)
            {
                case "DASH":
                    movementMultiplier = dashInPower * Ellie.Stats.MOV;
                    break;
                case "POSTDASH":
                    movementMultiplier = dashOutPower * Ellie.Stats.MOV;
                    break;
                case "ATTACK":
                case "POSTATTACK":
                case "BLOCK":
                    movementMultiplier = 0.1f * Ellie.Stats.MOV;
                    break;
                case "RUN":
                    movementMultiplier = 1f * Ellie.Stats.MOV;
                    break;
                default:
                    if (inputDir != Vector2.zero)
                    {
                        actionState.SwitchToState("RUN");
                        movementMultiplier = 1f * Ellie.Stats.MOV;
                    }
                    break;
            }


            // actually move the entity
            facingDir = motionDir;
            float actualMovementSpeed = movementSpeed * movementMultiplier;
            // If the straight move is blocked, the neighbouring directions from GetDirectionNext
            // with +1 and then -1 are tried, letting the character slide past obstacles.
            bool moved = TryMove(motionDir, actualMovementSpeed);
            if (!moved)
            {
                Vector2 clockwiseDir = GameManager.GetDirectionNext(motionDir, 1);
                moved = TryMove(clockwiseDir, actualMovementSpeed);
            }
            if (!moved)
            {
                Vector2 anticlockwiseDir = GameManager.GetDirectionNext(motionDir, -1);
                moved = TryMove(anticlockwiseDir, actualMovementSpeed);
            }

            // A new footstep source is started when none exists or the last one has finished, and
            // it is tagged so a dash can find and destroy it.
            if (moved && Ellie.actionState.isCurrentState("RUN"))
            {
                movementMultiplier = 1 * Ellie.Stats.MOV;
                if (runAudio == null)
                {
                    runAudio = AudioManager.Instance.Play(runClip, transform, 1, movementMultiplier);
                    runAudio.tag = "RunningAudio";
                }
                else if (runAudio && !runAudio.isPlaying)
                {
                    runAudio = AudioManager.Instance.Play(runClip, transform, 1, movementMultiplier);
                    runAudio.tag = "RunningAudio";
                }
            }

        }
        else
        {
            // Only on the frame input first drops to zero, since oldInputDir is updated at the end
            // of this method. The run sound loses 0.1 volume per tick for 0.3 s, is then
            // destroyed, and the state goes to IDLE.
            if (inputDir == Vector2.zero && inputDir != oldInputDir)
            {
                if (runAudio != null)
                {
                    var currentVolume = runAudio.volume;
                    Ellie.Timer.SetTimeout(delegate ()
                    {
                        GameObject.Destroy(runAudio);
                        runAudio = null;
                    }, delegate (float t)
                    {
                        if (!runAudio) return;
                        runAudio.volume -= 0.1f;
                    }, 0.3f, TimeProcessMode.IDLE);
                }
                actionState.SwitchToState("IDLE");
            }
            // Releasing dash while standing in PREDASH cancels back to IDLE.
            if (actionState.isCurrentState("PREDASH") && !inputDash)
            {
                actionState.SwitchToState("IDLE");
            }
        }

        // canDash only becomes true if the player has not instantly dashed that frame
        if (!actionState.isCurrentState("DASH") && !canDash)
        {
            if ((inputDir != Vector2.zero && !inputDash) // finished dashing while direction not 0
            || (inputDir == Vector2.zero && inputDash)) // finished dashing while direction is 0
            {
                canDash = true;
                canMove = true;
            }
        }

        // IDLE always re-arms both moving and dashing.
        if (actionState.isCurrentState("IDLE"))
        {
            canMove = true;
            canDash = true;
        }

        // can switch to predash
        if (canDash && !actionState.isCurrentState("DASH") && inputDash && actionState.CanSwitchTo("PREDASH"))
        {
            actionState.SwitchToState("PREDASH");
        }

        // Each signal carries the old and new vectors, and the stored old value is updated after
        // emitting, so each change is signalled once.
        if (oldFacingDir != facingDir)
        {
            signalBus.Emit(Signals.FacingDirChange, new Dictionary<string, Vector2>
            {
                {"old", oldFacingDir },
                {"new", facingDir }
            });

            oldFacingDir = facingDir;
        }

        if (oldInputDir != inputDir)
        {
            signalBus.Emit(Signals.InputDirChange, new Dictionary<string, Vector2>
            {
                {"old", oldInputDir },
                {"new", inputDir }
            });

            oldInputDir = inputDir;
        }

        if (oldMotionDir != motionDir)
        {
            signalBus.Emit(Signals.MotionDirChange, new Dictionary<string, Vector2>
            {
                {"old", oldMotionDir },
                {"new", motionDir }
            });

            oldMotionDir = motionDir;
        }
    }
    /// <summary>
    /// Moves only a kinematic body. It casts ahead by the step length plus collisionOffset, e.g.
    /// speed 5 with fixedDeltaTime 0.02 gives 0.1 + offset.
    /// </summary>
    public override bool TryMove(Vector2 direction, float moveSpd)
    {
        Rigidbody2D rb = entity.KinematicBody;
        if (!rb || !rb.isKinematic) return false;

        ColliderLayerComp colliderComp = moveCollider.GetComponent<ColliderLayerComp>();

        // Check for potential collisions
        float dt = Time.fixedDeltaTime;
        float distance = moveSpd * dt + collisionOffset;
        var castCollisions = colliderComp.Cast(moveCollider, direction, distance);
        // A copy is iterated so the list can be modified inside the loop. A hit on a collider in
        // cacheCollisions is ignored once and that collider is dropped from the cache.
        foreach (var rayCol in castCollisions.ToArray())
        {
            var col = rayCol.collider;
            if (cacheCollisions.Contains(col))
            {
                castCollisions.Remove(rayCol);
                cacheCollisions.Remove(col);
            }
        }

        // Any remaining hit blocks the whole step and returns false, so CheckMovement can try its
        // fallback directions.
        if (castCollisions.Count <= 0)
        {
            rb.MovePosition(rb.position + direction * moveSpd * dt);
            return true;
        }

        return false;
    }

    protected virtual void DoDash()
    {
        if (!Ellie) return;
        TimerManager timer = Ellie.Timer;

        Ellie.actionState.SwitchToState("DASH");

        // If the state machine refuses DASH, nothing changes and canDash stays set.
        if (!Ellie.actionState.isCurrentState("DASH")) return;

        canDash = false;

        // Duration shrinks with speed, e.g. dashInTime 0.2 with SPD 2 gives 0.1 s; SPD 0 uses the
        // raw time.
        float wait = dashInTime;
        if (Ellie.Stats.SPD != 0)
        {
            wait = dashInTime / Ellie.Stats.SPD;
        }
        AudioManager.Instance.Play(dashClip, transform, 1, 1.5f);

        timer.SetTimeout(
            delegate () { DoPostDash(); },
            delegate (float t)
            {
                // While still dashing, facing keeps following the motion direction on every tick.
                if (Ellie.actionState.isCurrentState("DASH"))
                {
                    facingDir = motionDir;
                }
            },
            wait,
            TimeProcessMode.FIXED
        );

    }
    protected virtual void DoPostDash()
    {
        if (!Ellie) return;
        TimerManager timer = Ellie.Timer;

        Ellie.actionState.SwitchToState("POSTDASH");

        // Normal movement stays off until Reset runs at the end of the post-dash.
        canMove = false;

        System.Action Reset = delegate ()
        {
            if (inputDir != Vector2.zero)
            {
                Ellie.actionState.SwitchToState("RUN");
            }
            else
            {
                Ellie.actionState.SwitchToState("IDLE");
            }

            // If dash is still held, canDash is left false; CheckMovement re-arms it later by its
            // own rule.
            if (!inputDash)
            {
                canDash = true;
            }

            canMove = true;
        };

        // If POSTDASH could not be entered, Reset runs at once instead of after dashOutTime
        // divided by SPD.
        if (Ellie.actionState.isCurrentState("POSTDASH"))
        {
            float wait = dashOutTime;
            if (Ellie.Stats.SPD != 0)
            {
                wait = dashOutTime / Ellie.Stats.SPD;
            }
            timer?.SetTimeout(delegate ()
            {
                Reset();
            }, wait, TimeProcessMode.FIXED);

        }
        else
        {
            Reset();
        }
    }
}
