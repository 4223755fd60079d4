/*
 * Fades every active child Image in or out when GameManager's signal bus raises PreDashIndicateOn
 * or PreDashIndicateOff. The fade is driven by a timer from a TimerManager that is added on
 * demand. The Animator is enabled only while the images are shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasTarget : MonoBehaviour
{
    public float fadeTime = 0.3f;
    protected Color color = Color.white;
    protected TimerInstance fadeTimer;

    protected Animator animator;

    /// <summary>
    /// Adds a TimerManager the first time one is missing, so later reads return that same
    /// component.
    /// </summary>
    public TimerManager Timer
    {
        get
        {
            TimerManager timer = GetComponent<TimerManager>();
            if (timer == null)
            {
                timer = gameObject.AddComponent<TimerManager>();
            }
            return timer;
        }
    }

    protected void Start()
    {
        ChangeColor(Color.clear);
        animator = GetComponent<Animator>();
        animator.enabled = false;
        GameManager.SignalBus.On(GameManager.Signals.PreDashIndicateOn, OnPreDashIndicateOn);
        GameManager.SignalBus.On(GameManager.Signals.PreDashIndicateOff, OnPreDashIndicateOff);
    }

    protected void ChangeColor(Color col)
    {
        // GetComponentsInChildren includes this object but skips inactive children by default.
        foreach(Image image in GetComponentsInChildren<Image>())
        {
            image.color = col;
        }
    }

    protected void OnPreDashIndicateOn()
    {
        print("DASH ON");
        // Ends any fade still running before starting the opposite one. The new fade always starts
        // from clear, not from the current tint.
        fadeTimer?.manager?.ForceCompleteInstance(fadeTimer);
        fadeTimer = Timer?.SetTimeout(() => {
            ChangeColor(color);
        },
        (float t) => {
            float eased = Easing.Cubic.In(t);
            var col = Color.Lerp(Color.clear, color, eased);
            ChangeColor(col);
        }, fadeTime);
        animator.enabled = true;
    }

    protected void OnPreDashIndicateOff()
    {
        print("DASH OFF");
        fadeTimer?.manager?.ForceCompleteInstance(fadeTimer);
        fadeTimer = Timer?.SetTimeout(() => {
            // The Animator is switched off only when the fade-out completes, so it keeps playing
            // while the images fade.
            animator.enabled = false;
            ChangeColor(Color.clear);
        },
        (float t) => {
            float eased = Easing.Cubic.In(t);
            var col = Color.Lerp(color, Color.clear, eased);
            ChangeColor(col);
        }, fadeTime);
    }
}
