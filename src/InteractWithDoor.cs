/*
 * When a collider tagged "Player" enters, starts the dialogue and sets isTriggered, the flag
 * BookInteraction reads.
 */
using UnityEngine;

public class InteractWithDoor : MonoBehaviour
{
    public DialogueTrigger dialogueTrigger;

    // Start is called before the first frame update
    void Start()
    {
        dialogueTrigger = GetComponent<DialogueTrigger>();
    }

    public void OnTriggerEnter2D(Collider2D other) {
        if (other.CompareTag("Player"))
        {
           dialogueTrigger.TriggerDialogue();
           dialogueTrigger.isTriggered = true;
        }
    }
}
