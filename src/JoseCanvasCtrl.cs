public class JoseCanvasCtrl : EnemyCanvasCtrl
{


    /// <summary>
    /// Signals for the event bus and emitting.
    /// </summary>
    public static class Signals
    {
        /// <summary>
        /// Signal name used on the event bus when the canvas changes.
        /// </summary>
        public const string CanvasChange = "canvasChange";
    }
}
