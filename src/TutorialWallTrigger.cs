/*
 * Activates the wall when any 2D collider enters this trigger.
 */
using UnityEngine;

public class TutorialWallTrigger : MonoBehaviour
{
    
    public GameObject wall;

    private void OnTriggerEnter2D(Collider2D other) {
        
        wall.SetActive(true);
        
    }
}
