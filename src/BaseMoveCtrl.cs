/*
 * Base class for kinematic 2D movement. Each physics step, unless the play state is paused or in a
 * cutscene, FixedUpdate calls the subclass's CheckMovement and then CheckCollisions. The detect
 * hooks keep cacheCollisions filled with nearby colliders tagged with the "entity" layer. TryMove
 * ignores cast hits against those colliders, so only other obstacles block a move.
 * ConvertMotionDir flattens the four exact diagonals by the isometric ratio before storing the
 * result in motionDir.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using SignalBusNS;
using Serializables;
using EntitiesNS;

public abstract class BaseMoveCtrl : MonoBehaviour
{
    public static class Signals
    {
        public const string FacingDirChange = "facingDirectionChange";
        public const string MotionDirChange = "motionDirectionChange";
        public const string InputDirChange = "inputDirectionChange";
    }

    // The followed parameters are reserved.
    public  SignalBus signalBus = new SignalBus();
    public  Vector2 facingDir = Vector2.zero;
    protected Vector2 oldFacingDir = Vector2.zero;

    public  Vector2 inputDir = Vector2.zero;
    protected Vector2 oldInputDir = Vector2.zero;
 
    public Vector2 motionDir = Vector2.zero;
    protected Vector2 oldMotionDir = Vector2.zero;
    

    // -------- Movement ----------
    public float movementSpeed = 10f;
    public float movementMultiplier = 1f;

    public  bool canMove = true;

    public bool inputDash;
    public bool canDash = true;

    public  float dashInTime = 0.25f;
    public  float dashOutTime = 0.05f;
    public  float dashInPower = 2f;
    public  float dashOutPower = 1.2f;

    public  float collisionOffset = 0.1f;
    
    public  Collider2D moveCollider;
    [SerializeField]
    protected List<Collider2D> cacheCollisions = new List<Collider2D>();

    public  Entity entity;

    
    /// <summary>
    /// Subclasses implement this, and it runs before CheckCollisions on every unpaused,
    /// non-cutscene physics step.
    /// </summary>
    public abstract void CheckMovement();

    protected virtual void Start()
    {
    }
    protected virtual void FixedUpdate()
    {
        if (GameManager.PlayState.isPaused)
           return;

        if (GameManager.PlayState.isCutscene)
            return;

        CheckMovement();
        CheckCollisions();
    }

    #region Collisions
    /// <summary>
    /// Caches only colliders whose ColliderLayerComp lists "entity", with no duplicates; the step
    /// hook repeats this so a collider missed on enter is picked up later.
    /// </summary>
    protected virtual void OnDetectColliderEnter(Collider2D collider)
    {
        if (!cacheCollisions.Contains(collider))
        {
            ColliderLayerComp layer = collider.GetComponent<ColliderLayerComp>();
            if (layer && layer.collisionLayers.Contains("entity"))
            {
                cacheCollisions.Add(collider);
            }
        }
    }
    protected virtual void OnDetectColliderStep(Collider2D collider)
    {
        if (!cacheCollisions.Contains(collider))
        {
            ColliderLayerComp layer = collider.GetComponent<ColliderLayerComp>();
            if (layer && layer.collisionLayers.Contains("entity"))
            {
                cacheCollisions.Add(collider);
            }
        }
    }
    /// <summary>
    /// Once the collider is removed, TryMove treats hits against it as blocking again.
    /// </summary>
    protected virtual void OnDetectColliderExit(Collider2D collider)
    {
        if (cacheCollisions.Contains(collider))
        {
            cacheCollisions.Remove(collider);
        }
    }
    public virtual bool CheckCollisions()
    {
        return true;
    }
    #endregion Collisions

    #region Move
    protected virtual void ConvertMotionDir(Vector2 dir)
    {
        Vector2 cDir;
        // This default is used when no GameManager.Manager exists.
        float isometricRatio = 0.25f;
        if (GameManager.Manager)
            isometricRatio = GameManager.isometricRatio;

        // Only exact unit diagonals are converted. Example: (0.707, 0.707) with a ratio of 0.25
        // becomes (1, 0.25) normalized, about (0.970, 0.243). Every other direction passes through
        // unchanged.
        if (dir == new Vector2(1f, 1f).normalized)
        {
            cDir = new Vector2(1f, 1 * isometricRatio).normalized;
        }
        else if (dir == new Vector2(1f, -1f).normalized)
        {
            cDir = new Vector2(1f, -1 * isometricRatio).normalized;
        }
        else if (dir == new Vector2(-1f, 1f).normalized)
        {
            cDir = new Vector2(-1f, 1 * isometricRatio).normalized;
        }
        else if (dir == new Vector2(-1f, -1f).normalized)
        {
            cDir = new Vector2(-1f, -1 * isometricRatio).normalized;
        }
        else
        {
            cDir = dir;
        }

        motionDir = cDir;
    }
    /// <summary>
    /// Returns false without moving when the entity has no kinematic Rigidbody2D, or when the cast
    /// hits anything not in cacheCollisions.
    /// </summary>
    public virtual bool TryMove(Vector2 direction, float moveSpd)
    {
        Rigidbody2D rb = entity.KinematicBody;
        if (!rb || !rb.isKinematic)
        {
            return false;
        }

        ColliderLayerComp collisionLayerComp = moveCollider.GetComponent<ColliderLayerComp>();

        float dt = Time.fixedDeltaTime;
        // The cast reaches collisionOffset past the step so that obstacles just beyond it also
        // block. Example: a speed of 10 with a fixedDeltaTime of 0.02 gives a step of 0.2 and a
        // cast of 0.3.
        float moveDist = moveSpd * dt + collisionOffset;

        List<RaycastHit2D> raycastCasts = collisionLayerComp.Cast(moveCollider, direction, moveDist);
        // Iterates over an array copy because hits are removed from the list inside the loop.
        foreach (RaycastHit2D raycastCast in raycastCasts.ToArray())
        {
            Collider2D collider = raycastCast.collider;
            if (cacheCollisions.Contains(collider))
            {
                raycastCasts.Remove(raycastCast);
            }
        }

        if (raycastCasts.Count <= 0)
        {
            // The applied move leaves out collisionOffset, and direction is not normalized here,
            // so its length scales the distance moved.
            rb.MovePosition(rb.position + direction * moveSpd * dt);
            return true;
        }
        return false;
    }
    #endregion Move
}
