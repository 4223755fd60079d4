/*
 * Moves bodies in depth as they cross a slope. Each physics step, a collider overlapping the slope
 * collider is tracked only when three things hold: its reference point lies inside the slope, its
 * layer component matches the slope's, and it touches an entry collider whose layer also matches.
 * For each tracked collider still inside, its height within the slope polygon's bounds gives a
 * fraction, and that fraction sets its rigidbody's z between the slope's start and end depths. On
 * leaving, the body snaps to the nearer end depth and is dropped.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Vector2 = UnityEngine.Vector2;
using UnitBrains.Pathfinding;
using MyHelperFunctions;
using VEC2;

public class AscenderComp : MonoBehaviour
{

    /// <summary>
    /// Maps each tracked collider to its last slope fraction in [0,1]. A value of -1 marks a
    /// collider admitted but not yet measured.
    /// </summary>
    Dictionary<Collider2D,float> colliders = new Dictionary<Collider2D,float>();
    public GameObject[] enterComps;
    public GameObject slopeComp;
    public bool reverseY;
    ContactFilter2D contactFilter;
    // Start is called before the first frame update
    void Start()
    {

    }

    void FixedUpdate()
    {
        List<ColliderLayerComp> enterCompsList = new List<ColliderLayerComp>();

        foreach (GameObject enterComp in enterComps) {
            if (enterComp) {
                ColliderLayerComp ecomp = null;
                enterComp.TryGetComponent<ColliderLayerComp>(out ecomp);
                if (ecomp) {
                    enterCompsList.Add(ecomp);
                }
            }
        }

        ColliderLayerComp slopeLayerComp = slopeComp.GetComponent<ColliderLayerComp>();
        Collider2D slopeCollider = slopeComp.GetComponent<Collider2D>();

        List<Collider2D> slopeOverlaps = new List<Collider2D>();

        slopeCollider.OverlapCollider(contactFilter, slopeOverlaps);

        foreach (Collider2D possibleCollider in slopeOverlaps) {
            ColliderLayerComp lcomp = null;
            possibleCollider?.TryGetComponent<ColliderLayerComp>(out lcomp);

            // The reference point is the transform position. For a polygon collider it is the
            // MidPoint of its points, shifted by the transform position only, with no rotation or
            // scale applied.
            Vector2 checkTouch = possibleCollider.transform.position;
            if (possibleCollider is PolygonCollider2D p) {
                checkTouch = p.points.Select(_pt => {
                    return _pt+(Vector2)possibleCollider.transform.position;
                }).ToArray().MidPoint();
            }
            if (slopeLayerComp.HasCollision(lcomp) &&
                slopeCollider.OverlapPoint(checkTouch) &&
                !colliders.ContainsKey(possibleCollider)) {
                foreach (ColliderLayerComp entComp in enterCompsList) {
                    if (entComp) {
                        Collider2D entCollider = entComp.GetComponent<Collider2D>();
                        if (entCollider) {
                            if (entCollider.IsTouching(possibleCollider)) {
                                if (entComp.HasCollision(lcomp)) {
                                    // Stored as -1 so the second loop, which runs in this same
                                    // step, measures it. The break stops the search once any one
                                    // entry collider admits it.
                                    colliders[possibleCollider] = -1;
                                    print("Entered: "+possibleCollider.gameObject.name);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Iterates a copy of the keys because entries are reassigned and removed inside the loop,
        // which would invalidate a live enumeration of the keys.
        foreach (Collider2D possibleCollider in colliders.Keys.ToArray()) {
            // A body destroyed while tracked is dropped at once.
            if (!possibleCollider) {
                colliders.Remove(possibleCollider);
                continue;
            }
            ColliderLayerComp lcomp = null;
            possibleCollider?.TryGetComponent<ColliderLayerComp>(out lcomp);

            Vector2 checkTouch = possibleCollider.transform.position;
            if (possibleCollider is PolygonCollider2D p) {
                checkTouch = p.points.Select(_pt => {
                    return _pt+(Vector2)possibleCollider.transform.position;
                }).ToArray().MidPoint();
            }

            if (slopeCollider.OverlapPoint(checkTouch) &&
                slopeLayerComp.HasCollision(lcomp)) {
                // The cast requires slopeComp's collider to be a PolygonCollider2D; any other
                // shape throws here.
                Rect2D rect = Rect2D.From(((PolygonCollider2D)slopeCollider).points);

                float t = rect.yMin.LerpT(rect.yMax,checkTouch.y);
                print($"a: {rect.yMin}");
                print($"b: {rect.yMax}");
                print($"pt: {checkTouch}");
                print($"L: {checkTouch.y}");
                print($"init t: {t}");
                print($"coll: {lcomp}");

                // The negated value is clamped into [0,1], then flipped when reverseY is set. For
                // example, an initial t of -0.3 gives 0.3, or 0.7 with reverseY.
                t = Mathf.Clamp(-t,0,1);
                t = reverseY ? 1 - t : t;

                print($"final t: {t}");

                if (t != colliders[possibleCollider]) {
                    print($"Updating {possibleCollider.gameObject.name} t to {t}");
                }

                colliders[possibleCollider] = t;


                float depth = slopeLayerComp.depthStart.Lerp(slopeLayerComp.depthEnd,t);
                Rigidbody2D rig = possibleCollider.attachedRigidbody;
                if (rig) {
                    // Only z changes; x and y keep the transform's current values.
                    Vector3 pos = rig.transform.position;
                    pos.z = depth;
                    rig.transform.position = pos;
                }
            } else {
                // Snaps to the nearer end. A last fraction below 0.5, including -1 which clamps to
                // 0, picks depthStart; anything else picks depthEnd.
                float targetDepth = Mathf.Clamp(colliders[possibleCollider],0,1) < 0.5 ? slopeLayerComp.depthStart : slopeLayerComp.depthEnd;
                Rigidbody2D rig = possibleCollider.attachedRigidbody;
                if (rig) {
                    Vector3 pos = rig.transform.position;
                    pos.z = targetDepth;
                    rig.transform.position = pos;
                }
                print("Exited: "+possibleCollider.gameObject.name);
                colliders.Remove(possibleCollider);
            }
        }
    }
}
