/*
 * Fill bar for one chosen emotion on an IEmotional entity, which defaults to the Player-tagged
 * EllieEntity. The bar eases toward that emotion's fill value and is tinted by the base gradient,
 * built from three palette rows.
 */
using EmotionNS;
using UnityEngine;

[ExecuteInEditMode]
public class EntityEmotionFillBar : BaseEntityBar
{
    public Emotion emotion;

    public EntitiesNS.IEmotional emotionalEntity { get { return this.entity as EntitiesNS.IEmotional; } }

    protected override void Start()
    {
        // The Player lookup happens only when no entity was assigned in the inspector.
        if (!this.entity)
        {
            GameObject entityObject = GameObject.FindGameObjectWithTag("Player");
            this.entity = entityObject.GetComponent<EllieEntity>();
        }
    }

    protected override void UpdateColor()
    {
        int i = GameManager.GetEmotionIndex(this.emotion);

        // Rows 0, 1 and 2 of the palette set supply the full, mid and empty colors from this
        // emotion's column.
        this.maxColor = GameManager.ColorPalettes.palettes[0][i];
        this.midColor = GameManager.ColorPalettes.palettes[1][i];
        this.minColor = GameManager.ColorPalettes.palettes[2][i];

        base.UpdateColor();
    }

    protected override void LerpBar()
    {
        if (this.emotionalEntity == null)
            return;

        EmotionModel.EmotionFill emotionfill = this.emotionalEntity.EmotionModel.emotionfill;

        float emotionFill = 0f;

        // An emotion other than JOY, ANGER, SAD or FEAR leaves the target at 0, so the bar drains.
        switch (this.emotion)
        {
            case Emotion.JOY:       emotionFill = emotionfill.JOY;
                                    break;
            case Emotion.ANGER:     emotionFill = emotionfill.ANGER;
                                    break;
            case Emotion.SAD:       emotionFill = emotionfill.SAD;
                                    break;
            case Emotion.FEAR:      emotionFill = emotionfill.FEAR;
                                    break;
            default: break;
        }

        this.bar.fillAmount = Mathf.Lerp(this.bar.fillAmount, (emotionFill / 1f), this.lerpSpeed);
    }
}
