/*
 * Raises unityEvent with the interacting actor when that actor's trigger box touches this object's
 * interact box. Touch and interact boxes come from the CollisionCtrl's layers, and Start looks for
 * a CollisionCtrl in children if none is assigned. Without a CollisionCtrl, interactCollider alone
 * serves as the interact box. Touching does nothing.
 */
using EntitiesNS;
using UnityEngine;
using UnityEngine.Events;

public class InvokerInteractableObject : InteractableObject
{
    public UnityEvent<IActor> unityEvent;
    public CollisionCtrl CollisionCtrl;
    public Collider2D interactCollider;

    TimerInstance timerInstance;
    private TimerManager _timer;
    public TimerManager Timer
    {
        get
        {
            if (!_timer)
            {
                _timer = GetComponentInChildren<TimerManager>();
                if (_timer == null)
                {
                    _timer = gameObject.AddComponent<TimerManager>();
                }
            }

            return _timer;
        }
    }

    public override Collider2D[] TouchBoxes
    {
        get
        {
            if (CollisionCtrl)
            {
                return CollisionCtrl.GetCollidersWithLayer("touchbox").ToArray();
            }

            return new Collider2D[] { };
        }
    }
    public override Collider2D TouchBox
    {
        get
        {
            Collider2D[] boxes = TouchBoxes;
            return boxes.Length != 0 ? boxes[0] : null;
        }
    }

    /// <summary>
    /// First interact box, or null when the list is empty.
    /// </summary>
    public override Collider2D InteractBox
    {
        get
        {
            Collider2D[] boxes = InteractBoxes;
            return boxes.Length != 0 ? boxes[0] : null;
        }
    }
    public override Collider2D[] InteractBoxes
    {
        get
        {
            if (CollisionCtrl)
            {
                return CollisionCtrl.GetCollidersWithLayer("interactbox").ToArray();
            }
            
            // Returned even when unassigned, so InteractBox can be null here.
            return new Collider2D[]{interactCollider};
        }
    }

    void Start()
    {
        if (!CollisionCtrl)
        {
            CollisionCtrl = GetComponentInChildren<CollisionCtrl>();
        }
    }

    void Update()
    {
        
    }

    public override void DoTouch()
    {
    }

    public override bool TouchBy(IActor toucher, Vector2 position)
    {
        return false;
    }

    public override void DoInteract()
    {
    }

    /// <summary>
    /// Returns false without invoking when the boxes don't touch. InteractBox must be non-null, and
    /// the event fires on every successful call.
    /// </summary>
    public override bool InteractBy(IActor interactor)
    {
        if(!InteractBox.IsTouching(interactor.TriggerBox))
        {
            return false;
        }

        unityEvent.Invoke(interactor);

        return true;
    }
}
