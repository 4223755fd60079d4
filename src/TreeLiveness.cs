/*
 * Rocks the object around its starting z rotation by up to ±swayAmount degrees, following a sine
 * of Time.time times swaySpeed.
 */
using UnityEngine;

public class TreeLiveness : MonoBehaviour
{
    public float swayAmount = 3;
    public float swaySpeed = 1f;
    private Vector3 _initialRotation;
    void Start()
    {
        _initialRotation = transform.eulerAngles;
    }

    void Update()
    {
        float swayAngle = Mathf.Sin(Time.time * swaySpeed) * swayAmount;


        Vector3 newRotation = _initialRotation + new Vector3(0, 0, swayAngle);

        transform.eulerAngles = newRotation;
    }
}
