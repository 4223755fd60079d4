using System.Collections.Generic;
using UnityEngine;

public class CollisionCtrl : MonoBehaviour
{
    /// <summary>
    /// Searches inactive children too. Each matching layer component adds its first Collider2D,
    /// which is null if it has none.
    /// </summary>
    public virtual List<Collider2D> GetCollidersWithLayer(string n)
    {
        List<Collider2D> output = new List<Collider2D>();
        ColliderLayerComp[] colliderOutputs = GetComponentsInChildren<ColliderLayerComp>(true);
        foreach (ColliderLayerComp colLayerComp in colliderOutputs)
        {
            if (!colLayerComp.collisionLayers.Contains(n))
            {
                continue;
            }

            Collider2D coll = colLayerComp.GetComponentInChildren<Collider2D>(true);
            output.Add(coll);
        }

        return output;
    }
}
