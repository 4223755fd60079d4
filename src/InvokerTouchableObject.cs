/*
 * Raises unityEvent with the touching actor. Start hooks the enter and exit callbacks of the
 * touchCollider's ColliderLayerComp. When an EllieEntity's trigger box enters, that actor is asked
 * to TryTouch this object. TouchBy invokes the event once per actor until that actor's trigger box
 * leaves, or only once in total when invokeOnce is set.
 */
using EntitiesNS;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class InvokerTouchableObject : TouchableObject
{
    [SerializeField] protected Collider2D touchCollider;
    /// <summary>
    /// Actors currently counted as touching. An actor is removed when its trigger box exits, which
    /// lets it fire the event again on its next touch.
    /// </summary>
    [SerializeField] protected List<IActor> touchers = new List<IActor>();

    public UnityEvent<IActor> unityEvent;

    public bool invokeOnce = false;
    public bool isInvoked = false;

    public override Collider2D[] TouchBoxes
    {
        get
        {
            return new Collider2D[] { touchCollider };
        }
    }
    public override Collider2D TouchBox { 
        get {
            return touchCollider;
        }
    }


    protected virtual void Start()
    {
        ColliderLayerComp colliderLayerComp = this.touchCollider.GetComponent<ColliderLayerComp>();

        if (colliderLayerComp)
        {
            colliderLayerComp.OnDetectCollisionEnter(OnDetectCollisionEnter);
            colliderLayerComp.OnDetectCollisionExit(OnDetectCollisionExit);
        }

    }

    protected virtual void OnDetectCollisionEnter(Collider2D collider)
    {
        IActor toucher = collider.GetComponentInParent<IActor>();

        if (toucher == null )
        {
            return;
        }

        // Only an EllieEntity's own trigger box starts a touch. The actor's other colliders are
        // ignored.
        if (collider == toucher.TriggerBox && toucher is EllieEntity)
        {
            toucher.TryTouch(this, collider.transform.position);
        }
    }

    protected virtual void OnDetectCollisionExit(Collider2D collider)
    {

        IActor toucher = collider.GetComponentInParent<IActor>();

        if (toucher == null)
        {
            return;
        }

        if (collider == toucher.TriggerBox)
        {
            this.touchers.Remove(toucher);
        }
    }

    public override bool TouchBy(IActor toucher, Vector2 position)
    {
        if (invokeOnce && isInvoked)
        {
            return false;
        }

        if (touchers.Contains(toucher))
        {
            return false;
        }

        touchers.Add(toucher);

        unityEvent.Invoke(toucher);

        isInvoked = true;

        return true;
    }
}
