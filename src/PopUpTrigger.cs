using System;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;
using EntitiesNS;

/// <summary>
/// Raises its event at most once; after firing, every touch returns false.
/// </summary>
public class PopUpTrigger : InvokerTouchableObject
{
    public bool isTouched = false;

    protected override void Start()
    {
        base.Start();
        FindObjectOfType<PopUpInvoker>().signalBus.On(PopUpInvoker.Signals.PopUpClose, OnPopUpClose);
    }

    public override bool TouchBy(IActor toucher, Vector2 position)
    {
        if (isTouched)
        {
            return false;
        }

        if (touchers.Contains(toucher))
        {
            return false;
        }

        touchers.Add(toucher);

        unityEvent.Invoke(toucher);

        isTouched = true;

        return true;
    }

    /// <summary>
    /// Removes only this component, and only once the trigger has already fired; its listener
    /// leaves the invoker's bus with it.
    /// </summary>
    public virtual void OnPopUpClose()
    {
        if (isTouched)
        {
            FindObjectOfType<PopUpInvoker>().signalBus.Off(PopUpInvoker.Signals.PopUpClose, OnPopUpClose);
            Destroy(this);
        }
    }
}
