/*
 * An emotion orb pickup: using it plays a sound, grants the parent EmotionOrbInteractableObject's
 * emotion and amount to the interacting EllieEntity, and destroys the parent 0.3 seconds later. In
 * the Tutorial scene, it also shows a one-time hint for each emotion, tracked in
 * TutorialManager.orbUse.
 */
using Managers;
using UnityEngine;
using yaSingleton;
using Slider = UnityEngine.UI.Slider;
using UnityEngine.SceneManagement;

public class Orb : MonoBehaviour, IInteractables
{
    [SerializeField] private GameObject _canvas;
    [SerializeField] private string _interactionPrompt = "Read";
    private bool _interacted = false;
    public AudioSource orbPickupSound;
    public AudioClip pickupClip;
    [SerializeField] private EmotionOrbInteractableObject orbObject;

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
        Singleton<AudioManager>.Instance.Play(pickupClip, transform, 0.5f);
        var parent = transform.parent;
        // The emotion and amount live on the parent, which is also what gets destroyed.
        orbObject = parent.GetComponent<EmotionOrbInteractableObject>();
        var ellieEntity = interactor.GetComponent<EllieEntity>();
        var orbDialogue = "";
        var dlgHeader = "Dr Copeael";
        if (ellieEntity != null)
        {
            ellieEntity.GainEmotion(orbObject.emotion, orbObject.amount);
            Wait(.3f);
        }
        if (SceneManager.GetActiveScene().name == "Tutorial")
        {
            orbDialogue = ChooseDialogue(orbObject.emotion);
            // Null means this emotion's hint was already shown, and empty means an emotion with no
            // hint text; in either case no dialogue is shown.
            if (orbDialogue == "" || orbDialogue == null)
            {
                return true;
            }

            // Passes the hint text and a fixed speaker header to this object's DialogueTrigger, if
            // it has one.
            GetComponent<DialogueTrigger>()?.TriggerDialogue(orbDialogue, dlgHeader);
        }
        return true;
    }

    public void Wait(float seconds)
    {
        StartCoroutine(WaitCoroutine(seconds));
    }

    private System.Collections.IEnumerator WaitCoroutine(float seconds)
    {
        var parent = transform.parent;
        yield return new WaitForSeconds(seconds);
        Destroy(parent.gameObject);
    }

    string ChooseDialogue(EmotionNS.Emotion emotion)
    {
        var dlg = "";
        switch (emotion)
        {
            case EmotionNS.Emotion.JOY:
                dlg = "You picked up a joy orb. Press 1 to use it.";
                break;
            case EmotionNS.Emotion.ANGER:
                dlg = "You picked up an anger orb. Press 3 to use it.";
                break;
            case EmotionNS.Emotion.SAD:
                dlg = "You picked up a sadness orb. Press 2 to use it.";
                break;
            case EmotionNS.Emotion.FEAR:
                dlg = "You picked up a fear orb. Press 4 to use it.";
                break;
            default:
                dlg = "";
                break;
        }
        // Without a TutorialManager, every pickup gets the hint. With one, the first pickup of an
        // emotion sets its flag and returns the text, and later pickups return null; for example,
        // a second joy orb finds orbUse[JOY] true and shows nothing. An emotion that falls into
        // the default case still gets its flag set.
        var tutorialManager = FindObjectOfType<Managers.TutorialManager>();
        if (tutorialManager)
        {
            if (!tutorialManager.orbUse[emotion])
            {
                tutorialManager.orbUse[emotion] = true;
            }
            else
            {
                return null;
            }
        }
        return dlg;
    }


}
