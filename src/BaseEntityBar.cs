/*
 * Base for UI fill bars bound to an Entity. Each FixedUpdate recolors the Image from its fill,
 * then lets the subclass move the fill in LerpBar by a step derived from updateRate. It also runs
 * in edit mode when runInEditor is set.
 */
using EntitiesNS;
using SignalBusNS;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public abstract class BaseEntityBar : MonoBehaviour
{
    public SignalBus signalBus = new SignalBus();

    public bool runInEditor = false; // required b/c need to select gameobject to turn off gameview UI

    [SerializeField] public Entity entity = null;

    public Image bar;

    protected float lerpSpeed;
    public float updateRate = 1f;

    public Color maxColor = Color.white;
    public Color midColor = Color.white;
    public Color minColor = Color.white;


    protected virtual void Start()
    {
    }

    protected virtual void FixedUpdate()
    {
        // required b/c need to select gameobject to turn off gameview UI
        if (!Application.isPlaying && !runInEditor)
            return;

        if (!bar)
            return;

        // Color is read from the fill before this tick's LerpBar, so the tint trails the fill by
        // one FixedUpdate.
        UpdateColor();

        // The step is 1/updateRate clamped to 0..1. An updateRate of 4 gives 0.25. Any value from
        // 0 to 1 gives 1, a snap, because zero gives infinity. A negative value gives 0, so the
        // bar never moves.
        lerpSpeed = 1f / updateRate;
        lerpSpeed = Mathf.Clamp01(lerpSpeed);

        LerpBar();
    }

    protected abstract void LerpBar();

    protected virtual void UpdateColor()
    {
        // The nested lerps trace a curve from minColor at fill 0, through 0.25 min, 0.5 mid and
        // 0.25 max at fill 0.5, to maxColor at fill 1.
        float t = bar.fillAmount;
        Color lowerColor = Color.Lerp(minColor, midColor, t);
        Color upperColor = Color.Lerp(midColor, maxColor, t);
        bar.color = Color.Lerp(lowerColor, upperColor, t);
    }


    /// <summary>
    /// This is null when the entity does not implement IHasStats, so subclasses check it before
    /// reading Stats.
    /// </summary>
    public IHasStats statsEntity { get { return this.entity as IHasStats; } }
}
