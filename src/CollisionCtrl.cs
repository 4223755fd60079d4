/*
 * Gathers, from this object and its children, including inactive ones, the first Collider2D under
 * each ColliderLayerComp that lists the given layer. If a component has no collider, null is added
 * to the list for it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollisionCtrl : MonoBehaviour
{
    public virtual List<Collider2D> GetCollidersWithLayer(string layer)
    {
        List<Collider2D> output = new List<Collider2D>();
        ColliderLayerComp[] layerComps = GetComponentsInChildren<ColliderLayerComp>(true);
        foreach (ColliderLayerComp colLayerComp in layerComps)
        {
            if (!colLayerComp.collisionLayers.Contains(layer))
            {
                continue;
            }

            Collider2D coll = colLayerComp.GetComponentInChildren<Collider2D>(true);
            output.Add(coll);
        }

        return output;
    }
}
