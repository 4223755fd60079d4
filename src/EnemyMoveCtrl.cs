/*
 * Moves an enemy toward the player using three colliders found by layer on the enemy: a move box,
 * an aggro box and a look cast. Start hooks their collision callbacks. Entering the aggro box
 * picks the player as target, the look cast fires an attack while aggro is on, and leaving the
 * aggro box drops back to IDLE. Each CheckMovement call steers through CheckForTarget, then emits
 * a signal for each direction vector that changed. The target transform and the isAggro flag are
 * the state the callbacks and the steering step share.
 */
using System.Collections.Generic;
using System.Linq;
using EntitiesNS;
using Managers;
using SignalBusNS;
using StateMachineNS;
using UnityEngine;

public class EnemyMoveCtrl : BaseMoveCtrl
{
    public float lookingDist = 10.0f;
    public AudioSource runAudio;
    public AudioSource dashAudio;
    public AudioClip moveClip;
    public Collider2D aggroBoxCollider;
    public Collider2D lookCastCollider;
    public Transform target;
    /// <summary>
    /// Set when something enters the aggro box and cleared when it leaves; the look-cast callback
    /// only attacks while it is true.
    /// </summary>
    public bool isAggro = false;

    public new BaseEnemyEntity Enemy => entity as BaseEnemyEntity;
    public ColliderLayerComp moveColliderComp => moveCollider ? moveCollider.GetComponent<ColliderLayerComp>() : null;

    protected override void Start()
    {
        if (!Enemy) return;

        // Each of the three layers must hold at least one collider for the [0] index to succeed;
        // only the first one found is used.
        moveCollider = Enemy.CollisionCtrl.GetCollidersWithLayer("movebox")[0];
        aggroBoxCollider = Enemy.CollisionCtrl.GetCollidersWithLayer("aggrobox")[0];
        lookCastCollider = Enemy.CollisionCtrl.GetCollidersWithLayer("lookcast")[0];

        var moveColCom = moveCollider.GetComponent<ColliderLayerComp>();
        var lookColCom = lookCastCollider.GetComponent<ColliderLayerComp>();
        var aggroColCom = aggroBoxCollider.GetComponent<ColliderLayerComp>();

        aggroColCom.OnDetectCollisionEnter(OnAggroEnter);
        aggroColCom.OnDetectCollisionExit(OnAggroExit);
        lookColCom.OnDetectCollisionStep(OnLookCastStep);

        moveColCom.OnDetectCollisionEnter(OnDetectColliderEnter);
        moveColCom.OnDetectCollisionStep(OnDetectColliderStep);
        moveColCom.OnDetectCollisionExit(OnDetectColliderExit);
    }

    protected virtual void LateUpdate()
    {
    }

    private void OnAggroEnter(Collider2D collider)
    {
        if (!Enemy) return;

        // Aggro changes are ignored while the enemy is hurt, dead or attacking, so a player
        // entering during an attack is not picked up by this call.
        if (Enemy.IsHurting() || Enemy.IsDead()) return;
        if (Enemy.IsAttacking()) return;

        isAggro = true;
        var aggroColCom = aggroBoxCollider.GetComponent<ColliderLayerComp>();
        var otherColCom = collider.GetComponent<ColliderLayerComp>();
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

        // Exit clears the aggro and attack flags and forces IDLE, but target stays set, so
        // CheckForTarget keeps steering toward the last player seen.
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
        if (!isAggro) return;

        var actCtrl = Enemy.ActionCtrl as EnemyActionCtrl;
        var otherColCom = collider.GetComponent<ColliderLayerComp>();
        var aggroColCom = aggroBoxCollider.GetComponent<ColliderLayerComp>();

        if ((otherColCom && otherColCom.collisionLayers.Contains("player")))
        {
            target = collider.transform;
            // Turns the aggro box's player layer back on, which CheckForTarget switches off
            // whenever there is no target.
            aggroColCom.EnableCollisionForLayer("player");
            actCtrl.Attack();
        }
    }

    public override void CheckMovement()
    {
        if (!Enemy) return;
        if (Enemy.IsDead()) return;

        CheckForTarget();

        // Each signal carries the old and new vector, and the stored old value is updated only
        // after emitting, so each change is sent once.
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

    protected virtual void CheckForTarget()
    {
        if (!Enemy) return;

        // While the enemy is hurt, dead or attacking, motionDir and facingDir keep their last
        // values, so CheckMovement emits no facing or motion change.
        if (Enemy.IsHurting() || Enemy.IsDead()) return;
        if (Enemy.IsAttacking()) return;

        StateMachine states = Enemy.actionState;
        var actCtrl = Enemy.ActionCtrl;

        var lookColCom = lookCastCollider.GetComponent<ColliderLayerComp>();
        var aggroColCom = aggroBoxCollider.GetComponent<ColliderLayerComp>();
        if (target)
        {
            // Normalised offset from the move box to the target: a target 3 right and 4 up gives
            // (0.6, 0.8). If both positions coincide, the result is zero and the enemy falls to
            // IDLE below.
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
            // Speed scales with the MOV stat: movementSpeed 3 and MOV 1.5 give 4.5.
            movementMultiplier = 1 * Enemy.Stats.MOV;
            float speed = movementSpeed * movementMultiplier;

            // If the direct path is blocked, GetDirectionNext is tried on one side and then with
            // -1 on the other; facingDir keeps the original heading either way.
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

            if (moved && moveClip != null)
            {
                // A new run sound starts only when there is none or the last one has finished, so
                // sounds do not stack on every call.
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
