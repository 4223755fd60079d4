/*
 * Abstract character entity whose Start and Update hooks are both empty.
 */
using EntitiesNS;
using UnityEngine;

public abstract class GracieEntity : CharacterEntity
{
    void Start()
    {

    }

    void Update()
    {
        
    }
}
