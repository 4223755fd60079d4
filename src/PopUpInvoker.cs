/*
 * Shows and hides one popup content object by fading the alpha of its Images through the global
 * timer. SetContent clones the supplied object under this one. OpenPopUpBox starts a cutscene and
 * fades in over lerpSpeed, then marks the popup open and emits PopUpOpen. ClosePopUp fades out,
 * destroys the copy, ends the cutscene and emits PopUpClose. Only one fade is tracked, and each
 * new fade force-completes the previous one. OnClick closes an open popup unless a dialogue box is
 * showing.
 */
using Dialogue_Scripts;
using SignalBusNS;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// this script should be attached to a GameObject that will be used to call the UI popup



public class PopUpInvoker : MonoBehaviour
{
    /// <summary>
    /// Per-instance bus for the PopUpOpen and PopUpClose signals. Listeners subscribe here, not on
    /// the global bus.
    /// </summary>
    public SignalBus signalBus = new SignalBus();
    private TimerInstance timerInst;

    public struct Signals
    {
        public const string PopUpOpen = "popUpOpen";
        public const string PopUpClose = "popUpClose";
    }

    public GameObject content;
    public float lifeTime = 10;
    /// <summary>
    /// Passed as the timer duration for both the opening and the closing fade.
    /// </summary>
    public float lerpSpeed = 1;

    public bool isOpen = false;


    protected void Start()
    {
    }

    /// <summary>
    /// The content is a copy parented here at scale 1; the passed object is left untouched. The
    /// copy must carry a RectTransform. An unfinished fade is force-completed first, so a pending
    /// close never takes the new copy, and an earlier copy still here is destroyed.
    /// </summary>
    public virtual void SetContent(GameObject inputContent)
    {
        timerInst?.manager?.ForceCompleteInstance(timerInst);
        if (this.content)
        {
            Destroy(this.content);
        }

        this.content = Instantiate(inputContent);
        this.content.transform.SetParent(transform);
        this.content.transform.localPosition = inputContent.transform.localPosition;
        this.content.GetComponent<RectTransform>().transform.localScale = Vector3.one;
    }

    public virtual void OpenPopUpWithContent(GameObject content)
    {
        SetContent(content);
        OpenPopUpBox();

    }

    public virtual void OpenPopUpBox()
    {
        // Without content there is nothing to show, so no audio is cleared and no cutscene starts.
        if (this.content == null)
        {
            return;
        }

        foreach (GameObject audioObject in GameObject.FindGameObjectsWithTag("RunningAudio"))
        {
            Destroy(audioObject);
        }

        timerInst?.manager?.ForceCompleteInstance(timerInst);

        // Stays set until a closing fade completes.
        GameManager.PlayState.isCutscene = true;

        this.timerInst = GameManager.Timer.SetTimeout(() =>
        {
            timerInst = null;
            this.isOpen = true;
            signalBus.Emit(Signals.PopUpOpen);
        }, (t) =>
        {
            // Content destroyed mid-fade is skipped, not dereferenced.
            if (this.content == null)
            {
                return;
            }

            // Only Image components on the content root fade. Images on child objects keep their
            // alpha.
            foreach (Image img in this.content.GetComponents<Image>())
            {
                Color color = img.color;
                color.a = t;
                img.color = color;
            }
        }, this.lerpSpeed, TimeProcessMode.IDLE);


        // The content starts fully transparent, and each fade step then sets its alpha to t.
        this.content.SetActive(true);

        foreach (Image img in this.content.GetComponents<Image>())
        {
            Color color = img.color;
            color.a = 0;
            img.color = color;
        }

    }

    public virtual void ClosePopUp()
    {
        if (this.content == null)
        {
            return;
        }

        // Any fade still running is force-completed before the closing fade replaces it in
        // timerInst.
        timerInst?.manager?.ForceCompleteInstance(timerInst);

        this.timerInst = GameManager.Timer.SetTimeout(() =>
        {
            if (this.content)
            {
                this.content?.SetActive(false);
                Destroy(this.content);
                this.content = null;
            }

            // Cleared even when the content was already gone.
            GameManager.PlayState.isCutscene = false;

            timerInst = null;
            this.isOpen = false;
            signalBus.Emit(Signals.PopUpClose);

        }, (t) =>
        {
            if (this.content == null)
            {
                return;
            }

            foreach (Image img in this.content.GetComponents<Image>())
            {
                Color color = img.color;
                color.a = 1 - t;
                img.color = color;
            }

        }, this.lerpSpeed, TimeProcessMode.IDLE);
    }
    
    //button clicked to close pop up
    public virtual void OnClick()
    {
        // Closing is refused while the dialogue box is active. A DialogueManager must exist in the
        // scene, or this line throws.
        DialogueManager dialogueManager = FindAnyObjectByType<DialogueManager>();

        if(isOpen && dialogueManager.dialogueBox.activeSelf == false) 
        {
            ClosePopUp();
        }
    }

    private void OnAdvance() 
    {
        DialogueManager dialogueManager = FindAnyObjectByType<DialogueManager>();

        if(isOpen && dialogueManager.dialogueBox.activeSelf == false) 
        {
            ClosePopUp();
        }
    }
}
