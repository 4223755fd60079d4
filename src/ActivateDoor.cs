using UnityEngine;

public class ActivateDoor : MonoBehaviour
{
    public GameObject door;

    void Start()
    {
        
    }

    /// <summary>
    /// Looks the door up by the name "Door" each call, inactive objects included; the found object
    /// overwrites the assigned field.
    /// </summary>
    public void SpawnDoor()
    {
        door = System.Array.Find(FindObjectsOfType<GameObject>(true), o => o.name == "Door");
        door.SetActive(true);
    }
}
