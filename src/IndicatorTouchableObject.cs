/*
 * Touch detection runs through the ColliderLayerComp on the touch collider. On entry an
 * EllieEntity's trigger box asks its actor to TryTouch this object, and TouchBy records the
 * toucher and shows the indicator. On exit the actor is removed and the indicator hides when the
 * list is empty. CheckTouchers rebuilds the list from what overlaps now.
 */
using System.Collections.Generic;
using UnityEngine;

using EntitiesNS;
using System;

/// <summary>
/// An implementation of <see cref="TouchableObject"/> to set indicator on and off.
/// The indicator object is enabled when touched via <see cref="OnDetectCollisionEnter"/>,
/// and disabled again on <see cref="OnDetectCollisionExit"/> once no touchers remain.
/// </summary>

public class IndicatorTouchableObject : TouchableObject
{
    [SerializeField] protected Collider2D touchCollider;

    public GameObject canvasObject;

    /// <summary>
    /// TouchBy refuses duplicates, so one removal on exit is enough for each actor.
    /// </summary>
    [SerializeField] protected List<IActor> touchers = new List<IActor>();

    public override Collider2D[] TouchBoxes => new Collider2D[] { TouchBox };

    public override Collider2D TouchBox => touchCollider;

    protected virtual void Start()
    {
        IndicatorOff();
        ColliderLayerComp clc = touchCollider.GetComponent<ColliderLayerComp>();
        // Without a ColliderLayerComp no handlers are registered, and only direct TouchBy calls
        // can show the indicator.
        if (clc)
        {
            clc.OnDetectCollisionEnter(OnDetectCollisionEnter);
            clc.OnDetectCollisionExit(OnDetectCollisionExit);
        }
        

    }

    protected virtual void OnDetectCollisionEnter(Collider2D collider)
    {
        IActor actor = collider.GetComponentInParent<IActor>();
        if (actor == null) { return; }

        // Entry doesn't add the toucher itself; it only asks the actor to TryTouch.
        if ((collider == actor.TriggerBox) && (actor is EllieEntity))
        {
            actor.TryTouch(this, collider.transform.position);
            return;
        }

    }

    protected virtual void OnDetectCollisionExit(Collider2D collider)
    {
        IActor actor = collider.GetComponentInParent<IActor>();
        if (actor == null) { return; }

        // Exit doesn't check for EllieEntity, and the count is re-checked after any collider of an
        // actor leaves, even one that isn't its trigger box.
        if ((collider == actor.TriggerBox))
        {
            touchers.Remove(actor);
        }

        if (touchers.Count <= 0)
        {
            IndicatorOff();
            return;
        }
        

    }

    protected virtual void CheckTouchers()
    {
        var startContacts = new List<Collider2D>();
        touchCollider.OverlapCollider(new ContactFilter2D(), startContacts);

        // Iterates a copy because removing from the list while enumerating it would throw.
        foreach(IActor d in touchers.ToArray())
        {
            if (startContacts.Contains(d.TriggerBox))
            {
                continue;
            }

            touchers.Remove(d);
        }

        if (touchers.Count > 0)
        {
            return;
        }

        IndicatorOff();
        // Once empty, it offers a touch to each overlapping EllieEntity trigger box and stops at
        // the first one accepted.
        foreach (Collider2D coll in startContacts)
        {   

            IActor actor = coll.GetComponentInParent<IActor>();
            if (actor == null) { continue; }

            if ((coll == actor.TriggerBox) && (actor is EllieEntity))
            {
                if (actor.TryTouch(this, coll.transform.position))
                {
                    return;
                }
                continue;
            }
        }
    }

    public virtual void IndicatorOn()
    {
        if (!canvasObject) { return; }
        
        canvasObject.SetActive(true);

    }

    public virtual void IndicatorOff()
    {
        if (!canvasObject) { return; }

        canvasObject.SetActive(false);
    }

    public override bool TouchBy(IActor toucher, Vector2 position)
    {
        // A repeat toucher returns false and leaves the indicator as it is.
        if (touchers.Contains(toucher))
        {
            return false;
        }

        touchers.Add(toucher);
        IndicatorOn();
        return true;
    }
}
