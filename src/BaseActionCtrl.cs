/*
 * Runs an entity's action checks each frame, skipping frames while the game is paused or in a
 * cutscene.
 */
using SignalBusNS;
using UnityEngine;

public abstract class BaseActionCtrl : MonoBehaviour
{
    public EntitiesNS.Entity entity;

    public SignalBus signalBus = new SignalBus();


    public static class Signals
    {
        public const string StateChange = "stateChange";
    }


    public float actionTime = 0.5f;
    public float actionCoolDown = 0.4f;

    protected void Start()
    {

    }

    protected void FixedUpdate()
    {

    }

    protected virtual void Update()
    {
        if (GameManager.PlayState.isPaused)
        {
            return;
        }

        if (GameManager.PlayState.isCutscene)
        {
            return;
        }

        CheckActions();
    }

    /// <summary>
    /// Empty hook for subclasses to override; Update calls it only when play is neither paused nor
    /// in a cutscene.
    /// </summary>
    public virtual void CheckActions()
    {

    }
}
