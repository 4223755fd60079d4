using SignalBusNS;
using UnityEngine;

public class CameraFilterObject : MonoBehaviour
{
    /// <summary>
    /// Names emitted on signalBus; listeners must subscribe with these exact strings.
    /// </summary>
    public static class Signals
    {
        public const string FilterIn = "filterIn";
        public const string FilterOut = "filterOut";
    }
    
    public SignalBus signalBus = new SignalBus();
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Only emits; the filter change itself is done by signalBus listeners.
    /// </summary>
    public void FilterOn()
    {
        signalBus.Emit(Signals.FilterIn);
    }
    
    public void FilterOff()
    {
        signalBus.Emit(Signals.FilterOut);
    }
}
