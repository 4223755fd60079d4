/*
 * Spawns named effects from the vfxAssets blueprints. An inactive earlier instance with the same
 * name is reused before a new one is instantiated, and every instance is recorded in
 * currentAssets. Spawned effects are parented under vfxContainer, activated and placed with a z
 * rotation; one overload also tints their sprites. ClearRunningVFXAssets deactivates all
 * instances, and CloseCameraFilter deactivates the first active instance of a name.
 */
using System.Collections.Generic;
using UnityEngine;

public class VFXManager : MonoBehaviour
{
    [System.Serializable]
    public class VFXAsset
    {
        public string name;
        public GameObject VFXObject;

        public VFXAsset(string name, GameObject VFXObject)
        {
            this.name = name;
            this.VFXObject = VFXObject;
        }
    }

    public List<VFXAsset> vfxAssets = new List<VFXAsset>();
    /// <summary>
    /// Instances spawned so far. An inactive one counts as free for reuse.
    /// </summary>
    public List<VFXAsset> currentAssets = new List<VFXAsset>();

    public GameObject vfxContainer;
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SpawnVFX(string name, Vector3 position, float rotation = 0) 
    {
        // An unknown name spawns nothing. With duplicate names, the first blueprint wins.
        VFXAsset blueprint = vfxAssets.Find(x => x.name == name);

        if(blueprint == null) { return ; }

        GameObject target = null;


        // An instance counts as free only when it is inactive in the hierarchy, so an effect must
        // deactivate itself or be cleared before it can be reused.
        VFXAsset reusableAsset = currentAssets.Find(x => x.name == name && !x.VFXObject.activeInHierarchy);

        if (reusableAsset != null)
        {
            target = reusableAsset.VFXObject;
        }
        else
        {
            target = Instantiate(blueprint.VFXObject);
            currentAssets.Add(new VFXAsset(name, target));
        }

        // Scale is read before SetParent and restored after it, because reparenting keeps world
        // scale and would otherwise change localScale under a scaled container.
        Vector3 originScale = target.transform.localScale;

        target.transform.SetParent(vfxContainer.transform);
        target.SetActive(true);
        target.transform.position = position;
        target.transform.eulerAngles = new Vector3(0, 0, rotation);

        target.transform.localScale = originScale;
    }

    public void SpawnVFX(string name, Vector3 position, float rotation, Color color)
    {
        VFXAsset blueprint = vfxAssets.Find(x => x.name == name);

        if(blueprint == null) {return;}

        GameObject target = null;


        VFXAsset reusableAsset = currentAssets.Find(x => x.name == name && !x.VFXObject.activeInHierarchy);

        if (reusableAsset != null)
        {
            target = reusableAsset.VFXObject;
        }
        else
        {
            target = Instantiate(blueprint.VFXObject);
            currentAssets.Add(new VFXAsset(name, target));
        }

        Vector3 originScale = target.transform.localScale;

        target.transform.SetParent(vfxContainer.transform);
        target.SetActive(true);
        target.transform.position = position;
        target.transform.eulerAngles = new Vector3(0, 0, rotation);

        target.transform.localScale = originScale;

        // The tint overwrites every child sprite's colour, and a reused instance keeps that tint
        // when the untinted overload spawns it later.
        SpriteRenderer[] sprites = target.GetComponentsInChildren<SpriteRenderer>();

        foreach ( var sprite in sprites ) 
        {
            sprite.color = color;
        }
    }

    public void ClearRunningVFXAssets() 
    {
        foreach (var x in currentAssets)
        {
            x.VFXObject.SetActive(false);
        }
    }

    public void CloseCameraFilter(string name)
    {
        VFXAsset visibleCameraFilter = currentAssets.Find(x => x.name == name && x.VFXObject.activeInHierarchy);

        if(visibleCameraFilter == null) {return ;}

        visibleCameraFilter.VFXObject.SetActive(false);
    }

}
