/*
 * Minimal IInteractables implementation. Start hides the canvas and the prompt is empty. Interact
 * reports success and does nothing else, and Wait does nothing, so Interacted changes only when it
 * is set from outside.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Destructable: MonoBehaviour, IInteractables
{
    [SerializeField] private GameObject _canvas;
    public string InteractionPrompt => "";
    private bool _interacted;
    public GameObject canvas => _canvas;
    public bool Interacted { get => _interacted; set => _interacted = value; } 

    private void Start()
    {
        //inactivate the canvas for dialogue system
        _canvas.SetActive(false);
    }

    public bool Interact(Interactor interactor)
    {
        return true;
    }


    public void Wait(float seconds)
    {
    }

}
