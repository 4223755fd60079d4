/*
 * Moves a blast projectile in a straight line and resolves its hits. Each tick CheckMovement
 * normalizes the motion direction and calls TryMove, which casts the move collider ahead; a clear
 * path moves the kinematic body, while any blocking hit is passed to OnAtkEnter and the blast
 * dies. OnAtkEnter is also registered on the hitbox's enter detection in Start, and it damages a
 * damageable's hurtbox, spawns a hit effect and kills the projectile when the hitbox detects the
 * collider.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

using EntitiesNS;
using VEC2;
using GameObjectExt;

public class ProjectileMoveCtrl : BaseMoveCtrl
{
	public Projectile projectile;
	public BlastProjectile Blast => projectile as BlastProjectile;
    public ColliderLayerComp moveColliderComp => moveCollider ? moveCollider.GetComponent<ColliderLayerComp>() : null;

    protected override void Start()
    {
        if(!Blast) return;
        // The first collider on the "movebox" layer is used for casting in TryMove.
        moveCollider = Blast.CollisionCtrl.GetCollidersWithLayer("movebox")[0];
        ColliderLayerComp hitBoxComp = Blast.HitBox.GetComponent<ColliderLayerComp>();

        hitBoxComp.OnDetectCollisionEnter(OnAtkEnter);
    }

    private void OnAtkEnter(Collider2D coll)
    {
        if(!Blast) return;
        ColliderLayerComp hitBoxComp = Blast.HitBox.GetComponent<ColliderLayerComp>();

        // Colliders belonging to the projectile itself are skipped so it cannot hit its own boxes.
        if(coll == projectile.HitBox || coll == projectile.HurtBox
            || coll == projectile.TouchBox || coll == projectile.MoveCollider)
            return;

        ColliderLayerComp collComp = coll.GetComponent<ColliderLayerComp>();
        IDamageable damagable = coll.GetComponentInAncestors<IDamageable>();

        if(damagable != null)
        {
            // The projectile and the entity that fired it are never damaged by it.
            if(damagable == projectile || damagable == projectile.entitySource)
                return; 
            
            bool collidedWithDmgbl = false;
            // Only a hit on one of the target's hurtboxes counts; touching its other colliders
            // deals no damage.
            foreach(Collider2D hurtBox in damagable.HurtBoxes)
            {
                if(coll == hurtBox)
                    collidedWithDmgbl = true;
            }
            if(!collidedWithDmgbl) return;
            
            float damage = projectile.damage;
            if(projectile.TryAttack(damagable, damage, motionDir))
            {
                VFXManager vfxMan = FindAnyObjectByType<VFXManager>();
                int emoIndex = GameManager.GetEmotionIndex(Blast.emotion);
                // Random.Range(int, int) excludes the max, so paletteIndex is 0 or 1, picking one of
                // the first two palettes.
                int paletteIndex = UnityEngine.Random.Range(0, 2);
                // The color is taken from palette paletteIndex at the target emotion's index.
                Color color = GameManager.ColorPalettes.palettes[paletteIndex][emoIndex];

                vfxMan?.SpawnVFX("pow", damagable.HurtBox.transform.position, UnityEngine.Random.Range(0f, 360f), color);
            }
        }

        // Death is checked for every collider that got past the early returns above, damageable or
        // not.
        if(hitBoxComp.DetectCollision(coll))
        {
            projectile.Die();
        }
    }

    public override void CheckMovement()
    {
        if(!Blast) return;

        motionDir.Normalize();
        float moveSpeed = movementSpeed * movementMultiplier;

        // A blocked move kills the blast, but the direction signals below are still emitted this
        // tick.
        if(!TryMove(motionDir, moveSpeed))
        {  
            Blast.Die();
        }

        facingDir = motionDir;
        facingDir.Normalize();
        
        if(oldFacingDir != facingDir)
        {
            signalBus.Emit("facingDirectionChange",
            new Dictionary<string, Vector2>
            {
                {"old", oldFacingDir},
                {"new", facingDir}
            });
            // Each change is emitted twice: once with an old and new dictionary, once with just
            // the new vector.
            signalBus.Emit("facingDirectionChange", facingDir);
            oldFacingDir = facingDir;
        }

        if(oldMotionDir != motionDir)
        {
            signalBus.Emit("motionDirectionChange",
            new Dictionary<string, Vector2>
            {
                {"old", oldMotionDir},
                {"new", motionDir}
            });
            signalBus.Emit("motionDirectionChange", motionDir);
            oldMotionDir = motionDir;
        }
    }

    public override bool CheckCollisions()
    {
        return true;
    }    

    public override bool TryMove(Vector2 direction, float moveSpd)
    {
        Rigidbody2D body = projectile.KinematicBody;
        
        if(!body || !body.isKinematic) return false;

        ColliderLayerComp moveColComp = moveCollider.GetComponent<ColliderLayerComp>();
        
        float delta = Time.fixedDeltaTime;
        // The cast reaches one tick of travel plus collisionOffset, for example 10 speed at a 0.02
        // fixed step gives 0.2 plus the offset.
        float lookingDist = (moveSpd * delta + collisionOffset);
        List<RaycastHit2D> colDirHits = moveColComp.Cast(moveCollider, direction, lookingDist);

        // Hits are iterated from an array copy because removing from the list while enumerating
        // that same list would throw.
        var colsArray = colDirHits.ToArray();
        foreach(RaycastHit2D hit in colsArray)
        {
            Collider2D col = hit.collider;
            // Hits on the firing entity's colliders and on cached collisions are dropped so they
            // do not stop the blast.
            if(col.GetComponentInAncestors<Entity>() == projectile.entitySource)
                colDirHits.Remove(hit);

            if(cacheCollisions.Contains(col))
                colDirHits.Remove(hit);
        }

        if(colDirHits.Count <= 0)
        {
            body.MovePosition(body.position + direction * moveSpd * delta);
            return true;
        }
        
        foreach(RaycastHit2D hit in colDirHits)
        {
            Collider2D col = hit.collider;
            OnAtkEnter(col);
        }
        return false;
    }
    
}
