/*
 * Places bodies at a fixed depth while they touch a stair collider. Every enabled stair registers
 * in a shared static list. Each physics step, a stair claims newly overlapping colliders whose
 * layer component matches its own, unless another stair already holds them; it sets their
 * rigidbody's z and caches them. Held colliders are released once their layer no longer matches or
 * they stop touching, which lets another stair claim them.
 */
using System;
using System.Collections.Generic;
using SignalBusNS;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using UnitBrains.Pathfinding;
using System.Linq;

public class AscenderStairComp : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances so a stair can check whether any other stair already holds a
    /// collider.
    /// </summary>
    static List<AscenderStairComp> allInstances = new List<AscenderStairComp>();
    SignalBus signalBus = new SignalBus();

    ColliderLayerComp colliderComp;
    Collider2D stairCollider;
    protected List<Collider2D> cache = new List<Collider2D>();
    public float depth;
    public bool isAbsoluteDepth;
    ContactFilter2D contactFilter;
    void OnEnable()
    {
        allInstances.Add(this);
    }
    void OnDisable()
    {
        allInstances.Remove(this);   
    }
    void Start()
    {
        colliderComp = GetComponent<ColliderLayerComp>();
        stairCollider = GetComponent<Collider2D>();
    }

    void FixedUpdate()
    {
        List<Collider2D> overlaps = new List<Collider2D>();
        
        stairCollider.OverlapCollider(contactFilter, overlaps);

        foreach (Collider2D collider in overlaps) {
            // Colliders whose layer does not match are never cached, so they are tested again on
            // every step.
            if (!cache.Contains(collider)) {
                bool skip = false;
                foreach (AscenderStairComp item in allInstances) {
                    if (item != this) {
                        if (item.cache.Contains(collider)) {
                            skip = true;
                            break;
                        }
                    }
                }

                if (skip) {
                    continue;
                }

                ColliderLayerComp lcomp = null;
                collider?.TryGetComponent<ColliderLayerComp>(out lcomp);

                if (colliderComp.HasCollision(lcomp)) {
                    Rigidbody2D rig = collider.attachedRigidbody;
                    if (rig) {
                        Vector3 pos = rig.transform.position;
                        if (!isAbsoluteDepth) {
                            // Relative mode adds depth to the stair's own z. For example, a stair
                            // at z 2 with depth -0.5 puts the body at z 1.5.
                            pos.z = transform.position.z + depth;
                        } else {
                            pos.z = depth;
                        }
                        rig.transform.position = pos;
                    }
                    print(collider.gameObject.name +" into "+ gameObject.name);
                    cache.Add(collider);
                }
            }
        }

        // Copied so colliders can be removed from cache while iterating.
        Collider2D[] heldColliders = new Collider2D[cache.Count];
        cache.CopyTo(heldColliders);

        foreach (Collider2D collider in heldColliders) {
            // A collider destroyed while held is dropped at once.
            if (!collider) {
                cache.Remove(collider);
                continue;
            }
            ColliderLayerComp lcomp = null;
            collider?.TryGetComponent<ColliderLayerComp>(out lcomp);

            if ( !colliderComp.HasCollision(lcomp) || !collider.IsTouching(stairCollider) ) {
                print(collider.gameObject.name +" exit from "+ gameObject.name);
                cache.Remove(collider);
            }
        }
    }
}
