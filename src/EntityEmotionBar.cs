/*
 * Emotion bar for one entity. Each FixedUpdate, UpdateColor tints the bar between the neutral
 * color and the current emotion's color by EmotionAmount, then refreshes the emotion icon and face
 * sprite. LerpBar eases the fill toward EmotionAmount. Frames and palettes are picked by the same
 * emotion index, so each needs at least five entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class EntityEmotionBar : BaseEntityBar
{
    public Image emoIcon;

    public GameObject emotionFaceObject;

    public ColorPaletteAnimator colorPalettes;
    public SpriteRendererAnimator sprRendAnimator;

    public EntitiesNS.IEmotional emotionalEntity { get { return this.entity as EntitiesNS.IEmotional; } }
    
    /// <summary>
    /// Falls back to components on this GameObject only when the inspector fields are empty.
    /// </summary>
    protected override void Start()
    {
        if(!colorPalettes)
            colorPalettes = GetComponent<ColorPaletteAnimator>();
        if(!sprRendAnimator)
            sprRendAnimator = GetComponent<SpriteRendererAnimator>();
    }

    protected virtual void UpdateBar()
    {
        if (this.entity == null)
            return;

        // NEUTRAL and any unlisted emotion use index 0, and JOY through FEAR map to 1 through 4.
        // For example, SAD picks palette color 3 and sprite frame 3.
        int index = 0;
        switch(this.statsEntity.CurrentEmotion)
        {
            case EmotionNS.Emotion.JOY: index = 1; break;
            case EmotionNS.Emotion.ANGER: index = 2; break;
            case EmotionNS.Emotion.SAD: index = 3; break;
            case EmotionNS.Emotion.FEAR: index = 4; break;
            default: index = 0; break;
        }

        List<Color> palette = this.colorPalettes.GetFullPalette(0);
        // With no SpriteRendererAnimator the icon gets a null sprite, and a null palette gives
        // white.
        Sprite sprite = this.sprRendAnimator?.frames[index];

        Color col = palette != null ? palette[index] : Color.white;
        if(emoIcon)
        {
            emoIcon.sprite = sprite;
            this.emoIcon.color = col;
        }
    }

    protected override void UpdateColor()
    {
        // Replaces the base gradient, so maxColor, midColor and minColor are unused. For example,
        // an EmotionAmount of 0.5 blends palette row 0 entries 0 and i half-way.
        int i = GameManager.GetEmotionIndex(this.statsEntity.Stats.CurrentEmotion);

        Color normalColor = GameManager.ColorPalettes.palettes[0][0];
        Color emoColor = GameManager.ColorPalettes.palettes[0][i];
        float amount = this.statsEntity.Stats.EmotionAmount;
        this.bar.color = Color.Lerp(normalColor, emoColor, amount);
        UpdateBar();
        UpdateEmotionFace();
    }

    private void UpdateEmotionFace()
    {
        // Skipped when the entity does not implement IEmotional. emotionFaceObject must carry both
        // an Image and a SpriteRendererAnimator.
        if (emotionalEntity == null)
            return;

        Image emotionFaceImage = emotionFaceObject.GetComponent<Image>();
        SpriteRendererAnimator emoFaceAnimation = emotionFaceObject.GetComponent<SpriteRendererAnimator>();
        EmotionNS.EmotionModel emotionModel = emotionalEntity.EmotionModel;
        int index = 0;

        switch(emotionModel.CurrentEmotion)
        {
            case EmotionNS.Emotion.JOY: index = 1; break;
            case EmotionNS.Emotion.ANGER: index = 2; break;
            case EmotionNS.Emotion.SAD: index = 3; break;
            case EmotionNS.Emotion.FEAR: index = 4; break;
            default: index = 0; break;
        }

        Sprite currentSprite = emoFaceAnimation.frames[index];
        emotionFaceImage.sprite = currentSprite;
    }
    
    protected override void LerpBar()
    {
        if (this.statsEntity == null)
            return;

        float emotionAmount = this.statsEntity.Stats.EmotionAmount;
        // Dividing by 1f leaves EmotionAmount unchanged. The fill moves lerpSpeed of the way
        // toward it each tick.
        this.bar.fillAmount = Mathf.Lerp(this.bar.fillAmount, (emotionAmount / 1f), this.lerpSpeed);
    }
}
