/*
 * A pickup: using it plays a sound, adds the parent SPPackInteractableObject's amount straight to
 * the interacting EllieEntity's Stats.SP, and destroys the parent one second later.
 */
using System.Collections;
using Managers;
using UnityEngine;
using yaSingleton;
using UnityEngine.SceneManagement;

public class SPpack : MonoBehaviour, IInteractables
{
    [SerializeField] private GameObject _canvas;
    [SerializeField] private string _interactionPrompt = "Read";
    private bool _interacted = false;
    [SerializeField] private SPPackInteractableObject orbObject;
    private AudioSource _spPickupSound;
    public AudioClip spPickUpClip;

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
        _spPickupSound = Singleton<AudioManager>.Instance.Play(spPickUpClip, transform, 0.5f);
        var parent = transform.parent;
        orbObject = parent.GetComponent<SPPackInteractableObject>();
        var ellieEntity = interactor.GetComponent<EllieEntity>();
        if (ellieEntity != null)
        {
            // Adds directly to the stat rather than through a method, unlike the Heal call in
            // HPpack; no cap is applied here.
            ellieEntity.Stats.SP += orbObject.amount;
            // Only an interactor with an EllieEntity uses up the pickup; for any other, it stays.
            Wait(1);
        }
        if (SceneManager.GetActiveScene().name == "Tutorial")
        {
            // In the Tutorial scene, a DialogueTrigger on this object, if there is one, plays its
            // dialogue.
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
