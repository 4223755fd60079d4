/*
 * Defines a canvas-change signal name and an EllieEntity view of the entity; its Start and canvas
 * checks are empty.
 */
using EntitiesNS;
using UnityEngine;

public class EllieCanvasCtrl : BaseCanvasCtrl
{
    public static class Signals
    {
        public const string CanvasChange = "canvasChange";
    }

    public EllieEntity Ellie => entity as EllieEntity;

    protected override void Start()
    {

    }
    protected override void CheckCanvasUpdates()
    {

    }
}
