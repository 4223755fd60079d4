/*
 * Toggles pause on each Escape press, checked every frame. Pausing destroys every object tagged
 * "RunningAudio", sets timeScale to 0, flags GameManager.PlayState as paused and shows the pause
 * screen at its button menu. ContinueGame restores the time scale, clears the flags and hides the
 * screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseLogic : MonoBehaviour
{
    public bool isPaused;

    public GameObject pauseScreen;

    void Update()
    {
        PauseGameCheck();
    }

    void PauseGameCheck()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isPaused)
            {
                ContinueGame();
            }
            else 
            {
                foreach (GameObject audioObject in GameObject.FindGameObjectsWithTag("RunningAudio"))
                {
                    Destroy(audioObject);
                }
                GameManager.PlayState.isPaused = true;

                Time.timeScale = 0f;
                
                isPaused = true;
                pauseScreen.SetActive(true);
                // The handler is looked up by tag on every pause, so an active object tagged
                // "PauseHandler" carrying a PauseHandlerScript must exist.
                GameObject.FindGameObjectWithTag("PauseHandler").GetComponent<PauseHandlerScript>().OpenMenu();
            }
        }
    }

    public void ContinueGame() 
    {
        Time.timeScale = 1f;
        isPaused = false;
        pauseScreen.SetActive(false);
        GameManager.PlayState.isPaused = false;
    }

    public void ExitDesktop()
    {
        Application.Quit();
    }
}
