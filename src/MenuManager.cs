/*
 * Switches the main menu between its button panel and the settings or levels panels. It also gives
 * hover feedback by toggling an underline child and playing a sound through the AudioManager
 * singleton.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using yaSingleton;
using Managers;

public class MenuManager : MonoBehaviour
{


    public GameObject buttons;
    public GameObject settings;
    public GameObject levels;

    public bool multipleAudio = false;


    public AudioSource hoverLink;
    public AudioClip hoverClip;

    public void OpenSettings() {
        buttons.SetActive(false);
        settings.SetActive(true);
    }

    public void OpenLevels() {
        buttons.SetActive(false);
        levels.SetActive(true);
    }

    public void GoBack() {
        buttons.SetActive(true);
        settings.SetActive(false);
        levels.SetActive(false);
    }

    public void PlayScribble() {
        Singleton<AudioManager>.Instance.Play(hoverClip, transform);
    }

    public void UnderlineChildText(GameObject obj) { 
        // Child index 1 of the hovered object is treated as its underline, so the object needs at
        // least two children.
        obj.transform.GetChild(1).gameObject.SetActive(true);
        PlayScribble();
    }

    public void RemoveUnderlineChildText(GameObject obj) {
        obj.transform.GetChild(1).gameObject.SetActive(false);
    }

    public void QuitGame() {
        Application.Quit();
    }
}
