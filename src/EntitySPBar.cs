/*
 * SP bar that eases its fill toward SP/MAX_SP. With lerpSpeed 0.25, an empty bar aiming at full
 * reaches 0.25, then 0.4375.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class EntitySPBar : BaseEntityBar
{
    protected override void Start()
    {
    }

    protected override void LerpBar()
    {
        if (this.statsEntity == null)
            return;

        float currentSP = this.statsEntity.Stats.SP;
        float maxSP = this.statsEntity.Stats.MAX_SP;
        this.bar.fillAmount = Mathf.Lerp(this.bar.fillAmount, (currentSP / maxSP), this.lerpSpeed);
    }
}
