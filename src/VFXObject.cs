/*
 * Deactivates its own GameObject when OnFinish is called, leaving it inactive instead of
 * destroying it.
 */
using SignalBusNS;
using UnityEngine;

public class VFXObject : MonoBehaviour
{
    public float lifeTime = 1.5f;
    private Animator animator;

    private TimerInstance lifeTimer;

    void Start()
    {
        
    }

    public void OnFinish()
    {
        gameObject.SetActive(false);
    }
}
