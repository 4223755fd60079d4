/*
 * Switches the pause screen between its button list, settings view and cheats view by choosing
 * which of the three is active; OpenMenu and GoBack both return to the buttons. ContinueGame hands
 * off to the PauseLogic on pauseScreen, and QuitGame logs a message and then quits the
 * application.
 */
using UnityEngine;

public class PauseHandlerScript : MonoBehaviour
{

    public GameObject settingsView;
    public GameObject cheatsView;
    public GameObject buttons;
    public GameObject title;

    public GameObject pauseScreen;



    public void OpenMenu()
    {
        settingsView.SetActive(false);
        cheatsView.SetActive(false);
        buttons.SetActive(true);
    }

    public void GoBack()
    {
        settingsView.SetActive(false);
        cheatsView.SetActive(false);
        buttons.SetActive(true);

    }

    public void OpenSettings()
    {
        settingsView.SetActive(true);
        cheatsView.SetActive(false);
        buttons.SetActive(false);
    }

    public void OpenCheats()
    {
        settingsView.SetActive(false);
        cheatsView.SetActive(true);
        buttons.SetActive(false);
    }

    public void ContinueGame()
    {
        pauseScreen.GetComponent<PauseLogic>().ContinueGame();
    }

    public void QuitGame()
    {
        Debug.Log("Quit");
        Application.Quit();
    }


}
