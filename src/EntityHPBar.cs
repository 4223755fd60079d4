using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class EntityHPBar : BaseEntityBar
{
    protected override void Start()
    {
    }

    protected override void LerpBar()
    {
        if (this.statsEntity == null)
            return;

        float currentHP = this.statsEntity.Stats.HP;
        float originalHP = this.statsEntity.Stats.MAX_HP;

        // Snaps to the target with no lerp; when MAX_HP is 0 the division gives Infinity or NaN.
        float target = (currentHP / originalHP);
        if (this.bar.fillAmount != target)
        {
            float newValue = target;
            this.bar.fillAmount = newValue;
        }
    }
}
