/*
 * A pack that heals any IDamageable actor by amount; other actors are refused.
 */
using UnityEngine;

using EntitiesNS;

public class HPPackInteractableObject : PackInteractableObject
{

    public override bool UsePack(IActor actor)
    {

        if (actor is IDamageable dmg)
        {
            dmg.Heal(amount);
            return true;
        }

        return false;
    }
}
