/*
 * A pack that adds amount to the SP stat of any IHasStats actor; other actors are refused.
 */
using UnityEngine;

using EntitiesNS;

public class SPPackInteractableObject : PackInteractableObject
{

    public override bool UsePack(IActor actor)
    {

        if (actor is IHasStats hs)
        {
            hs.Stats.SP += amount;
            return true;
        }

        return false;
    }
}
