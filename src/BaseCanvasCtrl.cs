using UnityEngine;
using SignalBusNS;
using EntitiesNS;

public abstract class BaseCanvasCtrl : MonoBehaviour
{
    public static class Signals
    {
        public const string CanvasChange = "canvasChange";
    }

    // The followed parameters are reserved.
    public SignalBus     signalBus = new SignalBus();
    public Canvas        canvas;
    public Entity        entity;

    protected virtual void Start()
    {
    }
    // Update is called once per frame
    protected virtual void Update()
    {
        CheckCanvasUpdates();
    }
    /// <summary>
    /// Called every frame from Update. This base class adds no pause check, so overrides decide how
    /// to handle pause.
    /// </summary>
    protected virtual void CheckCanvasUpdates()
    {
    }
}
