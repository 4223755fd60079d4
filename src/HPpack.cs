/*
 * A health pickup: using it plays a sound, heals the interacting EllieEntity by the amount on the
 * parent's HPPackInteractableObject, and destroys the parent one second later.
 */
using System.Collections;
using Managers;
using UnityEngine;
using yaSingleton;
using UnityEngine.SceneManagement;

public class HPpack : MonoBehaviour, IInteractables
{
    [SerializeField] private GameObject _canvas;
    [SerializeField] private string _interactionPrompt = "Read";
    private bool _interacted = false;
    [SerializeField] private HPPackInteractableObject orbObject;
    private AudioSource _hpPickupSound;
    public AudioClip hpPickupClip;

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
        _hpPickupSound = Singleton<AudioManager>.Instance.Play(hpPickupClip, transform, 0.5f);
        var parent = transform.parent;
        // The heal amount lives on the parent object, which is also what gets destroyed, not this
        // child.
        orbObject = parent.GetComponent<HPPackInteractableObject>();
        var ellieEntity = interactor.GetComponent<EllieEntity>();
        if (ellieEntity != null)
        {
            ellieEntity.Heal(orbObject.amount);
            // This runs only when the interactor has an EllieEntity, so any other interactor
            // leaves the pickup in place.
            Wait(1);
        }
        // In the Tutorial scene, a DialogueTrigger on this object, if there is one, shows its
        // dialogue.
        if (SceneManager.GetActiveScene().name == "Tutorial")
        {
            GetComponent<DialogueTrigger>()?.TriggerDialogue();
        }
        return true;
    }

    public void Wait(float seconds)
    {
        StartCoroutine(WaitCoroutine(seconds));
    }

    private IEnumerator WaitCoroutine(float seconds)
    {
        var parent = transform.parent;
        yield return new WaitForSeconds(seconds);
        Destroy(parent.gameObject);
    }



}
