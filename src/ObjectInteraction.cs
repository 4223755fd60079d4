/*
 * Drives the shared dialogue box. Touching a Trigger-tagged object opens the box, starts that
 * object's dialogue and destroys the object, while the Enter and Skip input actions page through
 * or skip the queued sentences. Awake must find a DialogueManager in the scene, since every
 * handler uses it and its box.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using static Dialogue_Scripts.DialogueManager;
using static UnityEngine.EventSystems.EventTrigger;

// put this on trigger objects and ellie
public class ObjectInteraction : MonoBehaviour
{
    private bool hasInteractedWithItem = false;
    public Dialogue_Scripts.DialogueManager dialogueManager;
    private GameObject dialogueBox;

    public AudioSource startMRI;
    public Boolean swapScene;
    private ActivateDoor activateDoor;

    private void Awake()
    {
        // Finds the DialogueManager script in the scene
        dialogueManager = FindObjectOfType<Dialogue_Scripts.DialogueManager>();
        dialogueBox = dialogueManager.dialogueBox;
        dialogueBox.SetActive(false);
    }

    void OnTriggerEnter2D(Collider2D other)
    {

        if (activateDoor != null)
        {
            activateDoor.SpawnDoor();
        }

        // Destroying the trigger object means each one fires its dialogue only once.
        if (other.CompareTag("Trigger") && !hasInteractedWithItem)
        {
            GameObject item = other.gameObject;
            dialogueBox.SetActive(true);
            item.GetComponent<DialogueTrigger>().TriggerDialogue();
            Destroy(item);
        }
    }

    /// <summary>
    /// Called by the Input System's message-based PlayerInput for an action named Enter; on an
    /// empty queue, the press closes the box instead of advancing.
    /// </summary>
    void OnEnter(InputValue val)
    {
        if (val.isPressed)
        {
            if (!dialogueManager.isEmpty)
            {
                dialogueManager.DisplayNextSentence();
            }
            else
            {
                dialogueBox.SetActive(false);
            }
        }
    }

    void OnSkip(InputValue val)
    {
        if (val.isPressed)
        {
            if (!dialogueManager.isEmpty)
            {
                dialogueManager.SkipDialogue();
            }
        }
    }

    /// <summary>
    /// Checks only direct children, in order, and returns the first tagged one, or null if none
    /// matches.
    /// </summary>
    public static GameObject FindGameObjectInChildWithTag(GameObject parent, string tag)
    {
        Transform t = parent.transform;
        for (int i = 0; i < t.childCount; i++)
        {
            if (t.GetChild(i).gameObject.CompareTag(tag))
            {
                return t.GetChild(i).gameObject;
            }
        }
        return null;
    }
}
