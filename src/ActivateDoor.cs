using UnityEngine;

public class ActivateDoor : MonoBehaviour
{
    public GameObject door;

    void Start()
    {
        
    }

    /// <summary>
    /// Looks the door up by the name "Door" each call; the found object overwrites the assigned
    /// field.
    /// </summary>
    public void SpawnDoor()
    {
        door = GameObject.Find("Door");
        door.SetActive(true);
    }
}
