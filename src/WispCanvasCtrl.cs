/*
 * Canvas controller for the wisp entity whose start and canvas-update hooks are left with empty
 * bodies.
 */
using UnityEngine;

using GameObjectExt;

public class WispCanvasCtrl : BaseCanvasCtrl
{
    public static class Signals
    {
        public const string CanvasChange = "canvasChange";
    }

    public PatientWispEntity WispEntity => entity as PatientWispEntity;

    protected override void Start()
    {
        
    }

    protected override void CheckCanvasUpdates()
    {
        
    }

}
