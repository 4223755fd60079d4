/*
 * HP bar that sets the fill straight to HP/MAX_HP with no easing. For example, 30 of 120 HP gives
 * 0.25.
 */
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
        float maxHP = this.statsEntity.Stats.MAX_HP;

        float target = (currentHP / maxHP);
        if (this.bar.fillAmount != target)
        {
            this.bar.fillAmount = target;
        }
    }
}
