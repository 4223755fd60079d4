using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Switches componentsToHandle on while the Renderer on this object is visible and off while it
/// is not. Entities fill the list and call DisableComponents in their Start, so their controllers
/// stay off until the renderer is seen.
/// </summary>
public class VisibilityHandler : MonoBehaviour
{
    public List<MonoBehaviour> componentsToHandle = new List<MonoBehaviour>();

    public void DisableComponents()
    {
        SetComponentsEnabled(false);
    }

    private void OnBecameVisible()
    {
        SetComponentsEnabled(true);
    }

    private void OnBecameInvisible()
    {
        SetComponentsEnabled(false);
    }

    private void SetComponentsEnabled(bool on)
    {
        foreach (MonoBehaviour component in componentsToHandle)
        {
            if (component)
            {
                component.enabled = on;
            }
        }
    }
}
