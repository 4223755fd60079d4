/*
 * An interactable orb that gives its emotion to an emotional actor who interacts with it. Each
 * physics step it recolours its sprites, its light and emotionColor from palette 0. Touching does
 * nothing.
 */
using UnityEngine;



using EntitiesNS;
using UnityEngine.Rendering.Universal;


public class EmotionOrbInteractableObject : InteractableObject
{
    public override Collider2D InteractBox => interactBox;

    public override Collider2D[] InteractBoxes => new Collider2D[] { InteractBox };
    public override Collider2D[] TouchBoxes => new Collider2D[] { TouchBox };
    public override Collider2D TouchBox => touchBox;

    public ColorPaletteAnimator colorPalettes;

    public Collider2D interactBox;
    public Collider2D touchBox;

    public Light2D light;

    public EmotionNS.Emotion emotion;

    public SpriteRenderer[] renderersToColor = new SpriteRenderer[1] { null };

    public Color emotionColor = Color.white;

    public float amount = 1f;
    // Start is called before the first frame update
    protected virtual void Start()
    {
        
    }

    protected virtual void FixedUpdate()
    {
        CheckEmotion();
    }

    protected virtual void CheckEmotion()
    {
        var emoPalette = colorPalettes.palettes[0];
        int emoIdx = GameManager.GetEmotionIndex(emotion);
        var emotionColor = emoPalette[emoIdx];
        var defaultColor = colorPalettes.palettes[0][0];
        // Blends from the halfway point between palette entry 0 and the emotion colour toward the
        // full emotion colour by amount. An amount of 0 gives the midpoint and 1 the full colour;
        // 0.5 gives 75% emotion. Color.Lerp clamps t, so amounts above 1 stay at the full colour.
        var color = Color.Lerp(Color.Lerp(defaultColor, emotionColor, 0.5f), emotionColor, amount);


        foreach (SpriteRenderer rn in renderersToColor)
        {
            // An empty slot, as in the default one-element array, is skipped.
            if (rn)
                rn.color = color;
        }
        // Assumes a Light2D is assigned, since it is used without a null check.
        this.light.color = color;

        this.emotionColor = color;
    }


    public override void DoInteract()
    {
    }

    /// <summary>
    /// Only IEmotional actors gain amount of the emotion. Other actors get false and nothing
    /// changes.
    /// </summary>
    public override bool InteractBy(IActor actor)
    {

        if (actor is IEmotional emo)
        {
            emo.GainEmotion(emotion, amount);
            DoInteract();
            return true;
        }
        return false;
    }

    /// <summary>
    /// An overload for Interactor with the same logic.
    /// </summary>
    public bool InteractBy(Interactor actor)
    {

        if (actor is IEmotional emo)
        {
            emo.GainEmotion(emotion, amount);
            DoInteract();
            return true;
        }
        return false;
    }

    public override void DoTouch()
    {
    }

    public override bool TouchBy(IActor toucher, Vector2 position)
    {
        return false;
    }
}
