/*
 * A teddy that, on use, shows its dialogue and adds one to the TeddieCounter found by the object
 * name TeddieCounter. It then blocks itself for 60 seconds through Interacted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Teddy : MonoBehaviour, IInteractables
{
    [SerializeField] private GameObject _canvas;
    [SerializeField] private string _interactionPrompt = "Press E";
    private bool _interacted = false;
    private TeddieCounter teddieCounter;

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
        GetComponent<DialogueTrigger>().TriggerDialogue();
        // GameObject.Find searches by name, so the counter object must be active and named exactly
        // TeddieCounter.
        teddieCounter = GameObject.Find("TeddieCounter").GetComponent<TeddieCounter>();
        teddieCounter.AddTeddie();
        Wait(60f);
        return true;
    }

    public void Wait(float seconds)
    {
        // While this is true, Interactor shows no prompt and ignores E for this teddy; leaving its
        // reach clears the flag early.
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
