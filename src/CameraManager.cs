/*
 * Keeps a catalogue of named screen filters, shows, hides or destroys spawned copies of them under
 * a container object, and points a Cinemachine virtual camera at a target. currentFilters holds
 * one spawned instance per name, created on the first AddCameraFilter and reused until
 * RemoveCameraFilter destroys it. Start fills in missing camera and container references by tag
 * and ties the cutscene enter and exit signals to the "cutscene" filter.
 */
using UnityEngine;
using Cinemachine;
using System.Collections.Generic;
using System;

public class CameraManager : MonoBehaviour
{
    /// <summary>
    /// In cameraFilters, filterPrefab is a prefab; in currentFilters, the same field holds the
    /// spawned instance.
    /// </summary>
    [Serializable]
    public class CameraFX
    {
        public string name;
        public GameObject filterPrefab;
        public float depth;

        public CameraFX(string name, GameObject obj, float d)
        {
            this.name = name;
            this.filterPrefab = obj;
            this.depth = d;
        }
    }

    public GameObject cameraObject;
    public GameObject filterContainer;

    public List<CameraFX> cameraFilters = new();
    public List<CameraFX> currentFilters = new();

    void Start()
    {
        if (!cameraObject)
        {
            cameraObject = GameObject.FindGameObjectWithTag("MainCamera");
        }

        if (!filterContainer)
        {
            filterContainer = GameObject.FindGameObjectWithTag("CameraFilterContainer");
        }

        GameManager.SignalBus.On(GameManager.Signals.EnterCutScene, () => AddCameraFilter("cutscene")).On(GameManager.Signals.ExitCutScene, () => CloseCameraFilter("cutscene"));
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetCameraTarget(GameObject target)
    {
        if (!cameraObject)
        {
            return;
        }
        CinemachineVirtualCamera cvCam = cameraObject.GetComponent<CinemachineVirtualCamera>();
        if (!cvCam)
        {
            return;
        }
        cvCam.Follow = target.transform;
        cvCam.LookAt = target.transform;
    }

    public void SetCameraFilter(string name)
    {
        // Deactivates all spawned filters first, so only the named one stays visible; the
        // instances stay listed for reuse.
        ClearCameraFilters();
        AddCameraFilter(name);
    }

    public void AddCameraFilter(string name)
    {
        CameraFX fx = cameraFilters.Find(x => x.name == name);
        if (fx == null)
        {
            return;
        }

        var filterObject = default(GameObject);
        var currentFilter = currentFilters.Find(x => x.name == name);
        if (currentFilter != null)
        {
            filterObject = currentFilter.filterPrefab;
        }
        else
        {
            filterObject = Instantiate(fx.filterPrefab);
            currentFilters.Add(new CameraFX(name, filterObject, fx.depth));
        }

        if (filterObject == null)
        {
            return;
        }

        // SetParent keeps world scale by default and so rewrites localScale; restoring the saved
        // value keeps the prefab's own scale under the container.
        var realScale = filterObject.transform.localScale;
        filterObject.transform.SetParent(filterContainer.transform);
        filterObject.SetActive(true);
        // An entry with depth 2 sits two units along the container's local z axis.
        filterObject.transform.localPosition = new Vector3(0, 0, fx.depth);
        filterObject.transform.localScale = realScale;

        filterObject.GetComponent<Animator>()?.Play("In");
        var filterObj = filterObject.GetComponent<CameraFilterObject>();
        if (filterObj)
        {
            // Declared before it is assigned so the lambda can unsubscribe itself, which makes it
            // a one-shot listener for the next filterIn signal.
            var _in = default(Action);
            _in = () =>
            {
                filterObj.signalBus.Off("filterIn", _in);
                filterObject.SetActive(true);
            };
            filterObj.signalBus.On("filterIn", _in);
        }
    }

    public void ClearCameraFilters()
    {
        foreach (var fx in currentFilters)
        {
            fx.filterPrefab.SetActive(false);
        }
    }

    public void CloseCameraFilter(string name)
    {
        CameraFX fx = currentFilters.Find(x => x.name == name);
        if (fx == null)
        {
            return;
        }
        // Only starts the Out animation; the instance is hidden when its CameraFilterObject raises
        // filterOut, and without that component it stays active and listed.
        fx.filterPrefab.GetComponent<Animator>()?.Play("Out");
        var filterObj = fx.filterPrefab.GetComponent<CameraFilterObject>();
        if (filterObj)
        {
            var _out = default(Action);
            _out = () =>
            {
                filterObj.signalBus.Off("filterOut", _out);
                filterObj.gameObject.SetActive(false);
            };
            filterObj.signalBus.On("filterOut", _out);

        }
    }

    public void RemoveCameraFilter(string name)
    {
        CameraFX fx = currentFilters.Find(x => x.name == name);
        if (fx == null)
        {
            return;
        }
        // Drops the entry and destroys the instance, so a later AddCameraFilter instantiates a
        // fresh copy.
        currentFilters.Remove(fx);
        Destroy(fx.filterPrefab);
    }
}
