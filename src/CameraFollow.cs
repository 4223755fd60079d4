/*
 * Each frame, eases the camera toward the followed transform's x and y while keeping its own
 * depth; nothing moves while followTarget is null.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    private Vector3 startingPosition;
    public Transform followTarget;
    private Vector3 targetPos;
    
    public float moveSpeed;
    // Start is called before the first frame update
    void Start()
    {
        startingPosition = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        if (followTarget != null)
        {
            targetPos = new Vector3(followTarget.position.x,
                followTarget.position.y,
                transform.position.z);
            
            // The velocity is rebuilt each frame from the current gap times moveSpeed, so
            // SmoothDamp carries no velocity from frame to frame.
            var currentVelocity = (targetPos - transform.position) * moveSpeed;
            transform.position = Vector3.SmoothDamp(transform.position, targetPos, ref currentVelocity, 1f, Mathf.Infinity, Time.deltaTime);
        }
        
        
    }
}
