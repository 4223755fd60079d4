/*
 * Readable object. Interact plays a one-shot scaled by the saved sfxVolume, plays "ReadBook" on an
 * optional Animator and starts the DialogueTrigger dialogue. It then sets Interacted and hides the
 * canvas for 60 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Book: MonoBehaviour, IInteractables
{
    [SerializeField] private string _interactionPrompt = "Read";
    [SerializeField] private GameObject _canvas;
    private bool _interacted;
    private Animator animator;
    public AudioSource readBook;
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
        // PlayerPrefs returns 0 for a missing key, so an unset volume plays silently.
        readBook.PlayOneShot(readBook.clip, PlayerPrefs.GetFloat("sfxVolume"));
        animator = GetComponent<Animator>();
        if(animator != null)
        {
            animator.Play("ReadBook");
        }
        GetComponent<DialogueTrigger>().TriggerDialogue();
        Wait(60f);
        return true;
    }

    //Can't interact with it for a while
    public void Wait(float seconds)
    {
        // Interacted stays true until WaitCoroutine clears it after the given number of seconds.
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
