/*
 * Note desk. Interact plays a sound scaled by sfxVolume, plays "tableNoteOpen" if an Animator is
 * assigned and starts the dialogue. Outside the "Park" scene it also adds a letter to the
 * LetterCounter and locks itself for 60 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Desk: MonoBehaviour, IInteractables
{
    [SerializeField] private string _interactionPrompt = "Press E";
    [SerializeField] private GameObject _canvas;
    private bool _interacted;
    public Animator animator;

    public AudioSource readBook;
    private LetterCounter letterCounter;
    public string InteractionPrompt => _interactionPrompt;   
    public GameObject canvas => _canvas;
    public bool Interacted { get => _interacted; set => _interacted = value; } 

    private void Start()
    {
        //inactivate the canvas for dialogue system
        _canvas.SetActive(false);
    }
    public bool Interact(Interactor interactor)
    {
        readBook.PlayOneShot(readBook.clip, PlayerPrefs.GetFloat("sfxVolume"));
        if(animator != null)
        {
            animator.Play("tableNoteOpen");
        }
        GetComponent<DialogueTrigger>().TriggerDialogue();
        // In "Park" it returns before counting and before Wait, so the desk is never locked there
        // and repeated reads add no letters.
        if (SceneManager.GetActiveScene().name == "Park")
        {
            return true;
        }
        // The counter is looked up by object name on every counted interaction.
        letterCounter = GameObject.Find("LetterCounter").GetComponent<LetterCounter>();
        letterCounter.AddLetter();
        Wait(60f);
        return true;
    }

    //Can't interact with it for a while
    public void Wait(float seconds)
    {
        // Hides the canvas and holds Interacted true until the coroutine clears it.
        Interacted = true;
        _canvas.SetActive(false);
        StartCoroutine(WaitCoroutine(seconds));
    }

    IEnumerator WaitCoroutine(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        Interacted = false;
    }
}
