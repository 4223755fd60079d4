/*
 * Slides a UI panel between outPosition and inPosition through a TimerManager timeout lasting
 * lerpSpeed, and switches its content objects on or off. Closing clears isOpen at once, keeps the
 * content visible during the slide out, and hides it and emits PopUpClose only when the slide
 * ends. Start subscribes the bus to its own two signals, so every emit reaches the overridable
 * OnPopUpOpen and OnPopUpClose hooks. timerInst holds the slide in progress and is non-null
 * exactly while IsLoading returns true.
 */
using System.Runtime.CompilerServices;
using Serializables;
using SignalBusNS;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PopUpBox : MonoBehaviour
{
    public struct Signals
    {
        public const string PopUpOpen = "popUpOpen"; 
        public const string PopUpClose = "popUpClose";
    }

    public SignalBus signalBus = new SignalBus();
    
    public SerialList<GameObject> contentObjects = new SerialList<GameObject>();


    /// <summary>
    /// Passed to SetTimeout for both the opening and closing slide.
    /// </summary>
    public float lerpSpeed = 0.4f;
    public Vector2 inPosition = Vector2.zero;
    public Vector2 outPosition = Vector2.zero;
    public Vector2 enterDirection = Vector2.left;

    private TimerInstance timerInst;

    
    /// <summary>
    /// Looks the TimerManager up on each access and adds one if none exists, so the pop-up needs no
    /// timer set up in the scene.
    /// </summary>
    public TimerManager Timer
    {
        get
        {
            TimerManager timerManager = gameObject.GetComponent<TimerManager>();

            if (timerManager == null)
                timerManager = gameObject.AddComponent<TimerManager>();

            return timerManager;
        }
    }

    protected bool isOpen = false;
    
    void Start()
    {
        // Listening on its own bus routes each emitted signal to the virtual hooks, where
        // subclasses react.
        signalBus.On(Signals.PopUpOpen, OnPopUpOpen);
        signalBus.On(Signals.PopUpClose, OnPopUpClose);
    }

    public virtual void ShowPopUpContent()
    {
        foreach (var content in contentObjects)
        {
            content.SetActive(true);
        }
    }
    
    public virtual void HidePopUpContent()
    {
        foreach (var content in contentObjects)
        {
            content.SetActive(false);
        }
    }
    
    /// <summary>
    /// Content shows at once, but isOpen stays false until the slide in has finished. A slide still
    /// running is force-completed first, so two slides never run at once.
    /// </summary>
    public virtual void OpenPopUpBox()
    {
        var rectTransform = GetComponent<RectTransform>();
        
        // Must come before the reassignment below, or the running slide's handle would be lost;
        // the null checks make it do nothing when no slide runs.
        timerInst?.manager?.ForceCompleteInstance(timerInst);
        timerInst = Timer.SetTimeout(
            () =>
            {
                // Cleared first, so IsLoading already returns false when the PopUpOpen listeners
                // run.
                timerInst = null;
                
                                
                isOpen = true;
                
                signalBus.Emit(Signals.PopUpOpen);

                
            },
            t =>
            {
                float easedT = Easing.Quadratic.Out(t);
                
                
                rectTransform.anchoredPosition = Vector2.Lerp(outPosition, inPosition, easedT);
                
            },
            lerpSpeed,
            TimeProcessMode.IDLE
        );

        ShowPopUpContent();
        
    }
    
    public virtual void ClosePopUpBox()
    {
        var rectTransform = GetComponent<RectTransform>();
        
        timerInst = Timer.SetTimeout(
            () =>
            {
                timerInst = null;
                
                // Content is hidden only after the panel has fully left.
                HidePopUpContent();
                
                signalBus.Emit(Signals.PopUpClose);
                
            },
            t =>
            {
                float easedT = Easing.Quadratic.In(t);
                
                
                rectTransform.anchoredPosition = Vector2.Lerp(inPosition, outPosition, easedT);
                
            },
            lerpSpeed,
            TimeProcessMode.IDLE
        );
        
        // Set before the slide ends, so a click during the closing slide calls OpenPopUpBox, which
        // force-completes the close before starting the open.
        isOpen = false;
    }

    bool HasChanges()
    {
        return false;
    }

    // Update is called once per frame
    void Update()
    {
        if (GameManager.PlayState.isPaused)
        {
           
        }
        
    }

    /// <summary>
    /// True while either an opening or a closing slide is still running.
    /// </summary>
    public bool IsLoading()
    {
        if (timerInst != null)
        {
            return true;
        }
        
        return false;
    }

    public bool IsOpen()
    {
        return isOpen;
    }
    
    /// <summary>
    /// Chooses by isOpen, not by slide state: during an opening slide isOpen is still false, so a
    /// second click force-completes that slide and starts the open again.
    /// </summary>
    public virtual void OnMouseClick()
    {
        if (IsOpen())
        {
            ClosePopUpBox();
        }
        else
        {
            OpenPopUpBox();
        }
    }

    public virtual void OnPopUpOpen()
    {
        
    }

    public virtual void OnPopUpClose()
    {
        
    }
}
