/*
 * A character the player can talk to, which shows its DialogueTrigger's dialogue on use. In the
 * DrOfficeAfterGracie scene, it also hides the book, the dialogue box and the copeael object
 * thirty seconds later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using System.Collections;

public class NPCDialogue : MonoBehaviour, IInteractables
{

    [SerializeField] private GameObject _canvas;
    [SerializeField] private string _interactionPrompt = "Talk";
    private bool _interacted = false;

    public GameObject copeael;
    public GameObject genericBook;
    public GameObject dialogueBox;

    public string InteractionPrompt => _interactionPrompt;
    public GameObject canvas
    {
        get
        { return _canvas; }
    }
    /// <summary>
    /// Nothing here sets Interacted, so the prompt and the E key stay available after talking.
    /// </summary>
    public bool Interacted { get { return _interacted; } set { _interacted = value; } }

    void Start()
    {
        _canvas.SetActive(false);
    }

    public bool Interact(Interactor interactor)
    {
        GetComponent<DialogueTrigger>().TriggerDialogue();

        if (SceneManager.GetActiveScene().name == "DrOfficeAfterGracie")
        {
            // Each use in that scene starts its own timer, so talking twice runs the hide step
            // twice.
            Wait(30);
        }
        
        return true;
    }


    public void Wait(float seconds)
    {
        StartCoroutine(WaitCoroutine(seconds));
    }

    private IEnumerator WaitCoroutine(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        genericBook.SetActive(false);
        dialogueBox.SetActive(false);
        copeael.SetActive(false);
    }
}
