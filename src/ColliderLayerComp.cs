using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's collision layers, on the object of a Collider2D (or its parent). Scene setup: list in
/// collisionLayers the layers the collider carries (e.g. "movebox", "entity"; Ellie's hurt box
/// "hurtbox", "player") and in targetLayers the layers it collides with (a move box "entity", a hit
/// box "hurtbox", an aggro box "player"). Another collider counts only if it has a
/// ColliderLayerComp carrying an enabled target layer; each physics step the overlaps are polled
/// and the enter, step and exit listeners fire for those.
/// </summary>
public class ColliderLayerComp : MonoBehaviour
{
    /// <summary>
    /// The layers this collider carries.
    /// </summary>
    public List<string> collisionLayers = new List<string>();

    /// <summary>
    /// The layers this collider collides with.
    /// </summary>
    public List<string> targetLayers = new List<string>();

    /// <summary>
    /// A disabled component collides with nothing.
    /// </summary>
    public bool isEnabled = true;

    /// <summary>
    /// The depth range of a slope (AscenderComp).
    /// </summary>
    public float depthStart;
    public float depthEnd;

    /// <summary>
    /// Target layers switched off for now, e.g. "entity" while dashing or after a hurt.
    /// </summary>
    private List<string> disabledTargets = new List<string>();

    /// <summary>
    /// Carried layers switched off for now (DisableCollisionForLayer).
    /// </summary>
    private List<string> disabledLayers = new List<string>();

    private List<Action<Collider2D>> enterListeners = new List<Action<Collider2D>>();
    private List<Action<Collider2D>> stepListeners = new List<Action<Collider2D>>();
    private List<Action<Collider2D>> exitListeners = new List<Action<Collider2D>>();
    private List<Collider2D> touching = new List<Collider2D>();
    private Collider2D ownCollider;

    public void OnDetectCollisionEnter(Action<Collider2D> listener)
    {
        enterListeners.Add(listener);
    }

    public void OnDetectCollisionStep(Action<Collider2D> listener)
    {
        stepListeners.Add(listener);
    }

    public void OnDetectCollisionExit(Action<Collider2D> listener)
    {
        exitListeners.Add(listener);
    }

    /// <summary>
    /// Without layers: whether this collides with other at all. With layers: whether other carries
    /// every one of them and this collides with at least one of them, e.g. (other, "player",
    /// "hurtbox") for the player's hurt box. A null other gives false.
    /// </summary>
    public bool HasCollision(ColliderLayerComp other, params string[] layers)
    {
        if (!isEnabled || !other)
        {
            return false;
        }

        if (layers == null || layers.Length == 0)
        {
            return other.collisionLayers.Exists(l => other.Carries(l) && IsTargetEnabled(l));
        }

        foreach (string layer in layers)
        {
            if (!other.Carries(layer))
            {
                return false;
            }
        }
        return Array.Exists(layers, IsTargetEnabled);
    }

    /// <summary>
    /// Whether this component counts the collider, by its layers (not by overlap).
    /// </summary>
    public bool DetectCollision(Collider2D other)
    {
        return other && HasCollision(other.GetComponent<ColliderLayerComp>());
    }

    /// <summary>
    /// The colliders overlapping self now (queried at the call, so a box switched on just before
    /// works) that this component counts.
    /// </summary>
    public List<Collider2D> GetCurrentCollisions(Collider2D self)
    {
        List<Collider2D> overlaps = new List<Collider2D>();
        if (!isEnabled || !self)
        {
            return overlaps;
        }

        self.OverlapCollider(Filter(), overlaps);
        overlaps.RemoveAll(c => c == self || !DetectCollision(c));
        return overlaps;
    }

    /// <summary>
    /// The hits of self's shape moved along dir for dist, limited to colliders this component counts.
    /// </summary>
    public List<RaycastHit2D> Cast(Collider2D self, Vector2 dir, float dist)
    {
        List<RaycastHit2D> hits = new List<RaycastHit2D>();
        if (!isEnabled || !self)
        {
            return hits;
        }

        self.Cast(dir, Filter(), hits, dist);
        hits.RemoveAll(h => h.collider == self || !DetectCollision(h.collider));
        return hits;
    }

    /// <summary>
    /// Stops colliding with colliders carrying the layer until it is enabled again; targetLayers
    /// itself stays as set.
    /// </summary>
    public void DisableCollisionForTarget(string layer)
    {
        if (!disabledTargets.Contains(layer))
        {
            disabledTargets.Add(layer);
        }
    }

    public void EnableCollisionForTarget(string layer)
    {
        disabledTargets.Remove(layer);
    }

    /// <summary>
    /// Stops this collider counting as carrying the layer, for the others' checks, until it is
    /// enabled again (the aggro boxes call it with "player", which they do not carry); what this
    /// collider collides with stays as it is.
    /// </summary>
    public void DisableCollisionForLayer(string layer)
    {
        if (!disabledLayers.Contains(layer))
        {
            disabledLayers.Add(layer);
        }
    }

    public void EnableCollisionForLayer(string layer)
    {
        disabledLayers.Remove(layer);
    }

    private bool Carries(string layer)
    {
        return collisionLayers.Contains(layer) && !disabledLayers.Contains(layer);
    }

    private bool IsTargetEnabled(string layer)
    {
        return targetLayers.Contains(layer) && !disabledTargets.Contains(layer);
    }

    private static ContactFilter2D Filter()
    {
        // The boxes are triggers on kinematic bodies, which a default filter leaves out.
        ContactFilter2D filter = new ContactFilter2D();
        filter.useTriggers = true;
        return filter;
    }

    /// <summary>
    /// Polls the overlaps each physics step and diffs them with the last step's.
    /// </summary>
    private void FixedUpdate()
    {
        if (!ownCollider)
        {
            ownCollider = GetComponentInChildren<Collider2D>(true);
        }

        List<Collider2D> now = GetCurrentCollisions(ownCollider);
        List<Collider2D> entered = now.FindAll(c => !touching.Contains(c));
        // A destroyed collider leaves without an exit call, as nothing can be read from it.
        List<Collider2D> exited = touching.FindAll(c => c && !now.Contains(c));
        touching = now;

        Fire(enterListeners, entered);
        Fire(stepListeners, now);
        Fire(exitListeners, exited);
    }

    /// <summary>
    /// A switched-off box forgets its contacts without exit calls, so when it is switched on again
    /// its overlaps enter anew, e.g. a hit box for the next swing.
    /// </summary>
    private void OnDisable()
    {
        touching.Clear();
    }

    private void Fire(List<Action<Collider2D>> listeners, List<Collider2D> colliders)
    {
        foreach (Collider2D collider in colliders)
        {
            foreach (Action<Collider2D> listener in listeners.ToArray())
            {
                listener(collider);
            }
        }
    }
}
