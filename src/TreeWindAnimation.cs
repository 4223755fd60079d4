using UnityEngine;

public class TreeWindAnimation : MonoBehaviour
{
    // Speed and amplitude of the wind motion
    public float windSpeed = 1f;
    public float windAmplitude = 0.1f;

    // Initial position of the tree
    private Vector3 initialPosition;

    void Start()
    {
        // Store the initial position of the tree
        initialPosition = transform.position;
    }

    void Update()
    {
        // Calculate new position based on a sine wave
        float yOffset = Mathf.Sin(Time.time * windSpeed) * windAmplitude;
        // Offsets from the stored start, so the sway never drifts; amplitude 0.1 keeps y within
        // 0.1 of the start.
        Vector3 newPosition = initialPosition + new Vector3(0, yOffset, 0); // Only affects the y-axis

        // Set the tree's new position
        transform.position = newPosition;
    }
}
