/*
 * Scene exit door. Interact marks the door as used, plays "doorOpen" and a sound, and after one
 * second loads the next scene in a fixed chain through the SceneChangingManager on the object
 * tagged LoaderManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Door: MonoBehaviour, IInteractables
{
    [SerializeField] private string _interactionPrompt = "Open";
    [SerializeField] private GameObject _canvas;
    private bool _interacted;
    public AudioSource openDoorSFX;
    public string type;
    public Animator animator;
    public string InteractionPrompt => _interactionPrompt;
    public GameObject canvas => _canvas;
    public bool Interacted { get => _interacted; set => _interacted = value; } 

    private void Start()
    {
        //inactivate the canvas for dialogue system
        _canvas.SetActive(false);
    }
    
    /// <summary>
    /// Sets Interacted, so presses within the delay queue no second scene load.
    /// </summary>
    public bool Interact(Interactor interactor)
    {
        Interacted = true;
        if (animator)
        {
            animator.Play("doorOpen");
        }
        // Uses the AudioSource on this GameObject and replaces whatever was assigned to
        // openDoorSFX.
        openDoorSFX = GetComponent<AudioSource>();
        // Scales this one shot by the saved sfxVolume; the source's own volume stays as it is.
        openDoorSFX.PlayOneShot(openDoorSFX.clip, PlayerPrefs.GetFloat("sfxVolume"));
        // Delays the load by one second while the animation and sound play.
        Wait(1f);
        return true;
    }

    public void Wait(float seconds)
    {
        // Unlike the other interactables here, this Wait neither hides the canvas nor resets
        // Interacted.
        StartCoroutine(WaitCoroutine(seconds));
    }

    IEnumerator WaitCoroutine(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        // The chain runs Tutorial to DrOffice to AvaPart1 to DrOfficeAfterAva to Gracie to
        // DrOfficeAfterGracie to Boss to Park. In Park or any other scene nothing loads. The
        // loader is found by tag when the delay ends, so it must exist in the scene at that
        // moment.
        if (SceneManager.GetActiveScene().name == "Tutorial")
        {
            GameObject.FindGameObjectWithTag("LoaderManager").GetComponent<SceneChangingManager>().LoadScene("DrOffice");
        }
        else if (SceneManager.GetActiveScene().name == "DrOffice")
        {
            GameObject.FindGameObjectWithTag("LoaderManager").GetComponent<SceneChangingManager>().LoadScene("AvaPart1");
        }
        else if (SceneManager.GetActiveScene().name == "AvaPart1")
        {
            GameObject.FindGameObjectWithTag("LoaderManager").GetComponent<SceneChangingManager>().LoadScene("DrOfficeAfterAva");
        }
        else if (SceneManager.GetActiveScene().name == "DrOfficeAfterAva")
        {
            GameObject.FindGameObjectWithTag("LoaderManager").GetComponent<SceneChangingManager>().LoadScene("Gracie");
        }
        else if (SceneManager.GetActiveScene().name == "Gracie")
        {
            GameObject.FindGameObjectWithTag("LoaderManager").GetComponent<SceneChangingManager>().LoadScene("DrOfficeAfterGracie");
        }
        else if (SceneManager.GetActiveScene().name == "DrOfficeAfterGracie")
        {
            GameObject.FindGameObjectWithTag("LoaderManager").GetComponent<SceneChangingManager>().LoadScene("Boss");
        }
        else if (SceneManager.GetActiveScene().name == "Boss")
        {
            GameObject.FindGameObjectWithTag("LoaderManager").GetComponent<SceneChangingManager>().LoadScene("Park");
        }
    }
}
