using UnityEngine;

/// <summary>
/// Holds no state and does nothing each frame, so attaching it has no effect.
/// </summary>
public class TimelineManager : MonoBehaviour
{
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
