/*
 * Shows the advantage and disadvantage perks for the entity's current emotion. On each emotion
 * change it swaps the icon color, sprite and description, and it hides both panels for NEUTRAL. It
 * fades the panel backgrounds and texts in on mouse enter and out on mouse exit, using a
 * GameManager timer. Start begins with both panels hidden and transparent.
 */
using System.Collections.Generic;
using EntitiesNS;
using SignalBusNS;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PerksUI : MonoBehaviour
{
    public SignalBus signalBus = new SignalBus();
    /// <summary>
    /// The running fade, kept so the next hover can end it before starting its own.
    /// </summary>
    protected TimerInstance animInst;

    public Entity entity = null;
    /// <summary>
    /// The last emotion shown. UpdateGUI compares against it, so the panels are rebuilt only on a
    /// change.
    /// </summary>
    protected EmotionNS.Emotion oldEmotion;
    public float tweenTime = 0.2f;

    public GameObject advantagePerkObject;
    public Image imageAdv;
    public Image baseAdv;
    public TextMeshProUGUI textAdv;
    public GameObject disadvantagePerkObject;
    public Image imageDisadv;
    public Image baseDisadv;
    public TextMeshProUGUI textDisadv;

    /// <summary>
    /// Indexed by GameManager.GetEmotionIndex, with entry 0 empty. The two lists pair up by index,
    /// and each list and each frames array needs an entry for every index used.
    /// </summary>
    public List<string> advantagePerkData = new List<string>
    {
        "",
        "All attacks and blocks are quicker",
        "All attacks hit much stronger",
        "SP and HP recovers faster",
        "Movement speed and Dashes are faster"
    };
    public List<string> disadvantagePerkData = new List<string>
    {
        "",
        "SP and HP recovers slower",
        "Movement speed and Dashes are slower",
        "All attacks and blocks are slower",
        "All attacks hit much weaker"
    };

    public SpriteRendererAnimator sprRendAnimatorAdv;
    public SpriteRendererAnimator sprRendAnimatorDisadv;

    public IHasStats statsEntity { get { return this.entity as IHasStats; } }

    /// <summary>
    /// Base and text alphas start at 0, so the first hover fades them in. oldEmotion is not set
    /// here, so the first change check compares against the enum's default value.
    /// </summary>
    protected virtual void Start()
    {
        UpdateEmotion(EmotionNS.Emotion.NEUTRAL);
        Color colBaseAdv = baseAdv.color;
        Color colTextAdv = textAdv.color;
        Color colBaseDisadv = baseDisadv.color;
        Color colTextDisadv = textDisadv.color;
        colBaseAdv.a = 0f;
        colBaseDisadv.a = 0f;
        colTextAdv.a = 0f;
        colTextDisadv.a = 0f;
        baseAdv.color = colBaseAdv;
        textAdv.color = colTextAdv;
        baseDisadv.color = colBaseDisadv;
        textDisadv.color = colTextDisadv;
    }

    protected virtual void FixedUpdate()
    {
        // Play mode only; nothing updates in the editor.
        if (!Application.isPlaying)
            return;

        UpdateGUI();
    }

    protected virtual void UpdateGUI()
    {
        if (this.entity == null)
            return;
        EmotionNS.Emotion currEmotion = this.statsEntity.Stats.CurrentEmotion;
        if (this.statsEntity.Stats.CurrentEmotion == this.oldEmotion)
            return;
        this.oldEmotion = currEmotion;

        UpdateEmotion(currEmotion);
    }

    protected virtual void UpdateEmotion(EmotionNS.Emotion currEmotion)
    {
        // Only the panel GameObjects toggle. Their contents are still refreshed below, even while
        // hidden.
        if (currEmotion == EmotionNS.Emotion.NEUTRAL)
        {
            this.advantagePerkObject.SetActive(false);
            this.disadvantagePerkObject.SetActive(false);
        }
        else
        {
            this.advantagePerkObject.SetActive(true);
            this.disadvantagePerkObject.SetActive(true);
        }

        int index = GameManager.GetEmotionIndex(currEmotion);
        // Icons take row 0 of the palette at the emotion index, the same row the emotion bars use.
        Color currEmoColor = GameManager.ColorPalettes.palettes[0][index];
        imageAdv.color = currEmoColor;
        imageDisadv.color = currEmoColor;

        // A missing SpriteRendererAnimator leaves that icon's sprite null.
        Sprite currSpriteAdv = sprRendAnimatorAdv?.frames[index];
        Sprite currSpriteDisadv = sprRendAnimatorDisadv?.frames[index];
        this.imageAdv.sprite = currSpriteAdv;
        this.imageDisadv.sprite = currSpriteDisadv;

        textAdv.text = advantagePerkData[index];
        textDisadv.text = disadvantagePerkData[index];
    }

    public virtual void OnMouseEnter()
    {
        // Force-completes the previous fade through its own manager before the reference is
        // replaced.
        if(animInst != null)
        {
            animInst?.manager?.ForceCompleteInstance(animInst);
        }
        animInst = GameManager.Timer.SetTimeout(() => 
        {
            Color tempcolAdv = baseAdv.color;
            Color tempcolTextAdv = textAdv.color;
            Color tempcolDisadv = baseDisadv.color;
            Color tempcolTextDisadv = textDisadv.color;
            tempcolAdv.a = 1f;
            tempcolDisadv.a = 1f;
            tempcolTextAdv.a = 1f;
            tempcolTextDisadv.a = 1f;
            baseAdv.color = tempcolAdv;
            textAdv.color = tempcolTextAdv;
            baseDisadv.color = tempcolDisadv;
            textDisadv.color = tempcolTextDisadv;
        }, (float t) =>
        {
            // Only alpha changes; RGB is reread each tick, so colors set elsewhere are kept. The
            // icon images imageAdv and imageDisadv are not faded.
            float st = Easing.Quadratic.In(t);
            Color tempcolAdv = baseAdv.color;
            Color tempcolTextAdv = textAdv.color;
            Color tempcolDisadv = baseDisadv.color;
            Color tempcolTextDisadv = textDisadv.color;
            tempcolAdv.a = st;
            tempcolDisadv.a = st;
            tempcolTextAdv.a = st;
            tempcolTextDisadv.a = st;
            baseAdv.color = tempcolAdv;
            textAdv.color = tempcolTextAdv;
            baseDisadv.color = tempcolDisadv;
            textDisadv.color = tempcolTextDisadv;
        }, tweenTime);
    }
    public virtual void OnMouseExit()
    {
        if(animInst != null)
        {
            animInst?.manager?.ForceCompleteInstance(animInst);
        }
        animInst = GameManager.Timer.SetTimeout(() => 
        {
            Color tempcolAdv = baseAdv.color;
            Color tempcolTextAdv = textAdv.color;
            Color tempcolDisadv = baseDisadv.color;
            Color tempcolTextDisadv = textDisadv.color;
            tempcolAdv.a = 0f;
            tempcolDisadv.a = 0f;
            tempcolTextAdv.a = 0f;
            tempcolTextDisadv.a = 0f;
            baseAdv.color = tempcolAdv;
            textAdv.color = tempcolTextAdv;
            baseDisadv.color = tempcolDisadv;
            textDisadv.color = tempcolTextDisadv;
        }, (float t) =>
        {
            float st = Easing.Quadratic.In(t);
            Color tempcolAdv = baseAdv.color;
            Color tempcolTextAdv = textAdv.color;
            Color tempcolDisadv = baseDisadv.color;
            Color tempcolTextDisadv = textDisadv.color;
            // Mirrors the fade-in with alpha 1 - st, so st 0.25 gives 0.75. Completion leaves all
            // four alphas at 0.
            tempcolAdv.a = 1 - st;
            tempcolDisadv.a = 1 - st;
            tempcolTextAdv.a = 1 - st;
            tempcolTextDisadv.a = 1 - st;
            baseAdv.color = tempcolAdv;
            textAdv.color = tempcolTextAdv;
            baseDisadv.color = tempcolDisadv;
            textDisadv.color = tempcolTextDisadv;
        }, tweenTime);
    }
}
