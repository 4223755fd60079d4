/*
 * Holds the pause and cutscene flags. EnterCutScene and ExitCutScene also emit "enterCutScene" and
 * "exitCutScene" on the signal bus, while ToggleCutScene flips the flag without any signal.
 */
using UnityEngine;

public class PlayStateManager : MonoBehaviour
{
    public bool isPaused;
    public bool isCutscene;

    GameObject _pauseScreen;

    public void ToggleCutScene() 
    {
        isCutscene = !isCutscene;
    }

    public void EnterCutScene() 
    {
        isCutscene = true;
        GameManager.SignalBus.Emit("enterCutScene");
    }

    public void ExitCutScene() 
    {
        isCutscene = false;
        GameManager.SignalBus.Emit("exitCutScene");
    }
}
