/*
 * A readable letter: using it plays the read sound and shows its dialogue. It then blocks itself
 * for 60 seconds by setting Interacted, which makes Interactor skip its prompt and the E key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Letter : MonoBehaviour, IInteractables
{
    [SerializeField] private GameObject _canvas;
    [SerializeField] private string _interactionPrompt = "Press E";
    private bool _interacted = false;
    public AudioSource readBook;

    private LetterCounter letterCounter;

    public string InteractionPrompt => _interactionPrompt;
    public GameObject canvas
    {
        get
        { return _canvas; }
    }
    public bool Interacted { get { return _interacted; } set { _interacted = value; } }
    private void Start()
    {
        _canvas.SetActive(false);
    }
    public bool Interact(Interactor interactor)
    {
        // Scales this one read's sound by sfxVolume; the stored volume stays as it is.
        readBook.PlayOneShot(readBook.clip, PlayerPrefs.GetFloat("sfxVolume"));
        GetComponent<DialogueTrigger>().TriggerDialogue();
        letterCounter = GameObject.Find("LetterCounter").GetComponent<LetterCounter>();
        Wait(60f);
        return true;
    }

    public void Wait(float seconds)
    {
        // Interactor also clears Interacted when the player walks away or steps onto another item,
        // so the block lasts only while the player stays in reach.
        Interacted = true;
        _canvas.SetActive(false);
        StartCoroutine(WaitCoroutine(seconds));
    }

    private IEnumerator WaitCoroutine(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        Interacted = false;
    }
    
}
