/*
 * Starts dialogue through the scene's DialogueManager, either with the assigned Dialogue or with
 * one replacement sentence, and loads the DrOffice scene five seconds after Finish is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Dialogue_Scripts;

public class DialogueTrigger : MonoBehaviour
{
    GameObject _loaderManager;
    public Dialogue dialogue;

    public bool isTriggered;

    public void TriggerDialogue()
    {
        isTriggered = true;
        FindObjectOfType<DialogueManager>().StartDialogue(dialogue, this.name);
    }


    /// <summary>
    /// Overwrites the assigned Dialogue's sentences, so a later parameterless call replays this
    /// single sentence instead of the original ones.
    /// </summary>
    public void TriggerDialogue(string newDialogue, string name)
    {
        isTriggered = true;
        // Not efficient at all, will create a new array everytime
        this.dialogue.sentences = new string[] { newDialogue };
        FindObjectOfType<DialogueManager>().StartDialogue(dialogue, name);
    }

    public void Finish()
    {
        StartCoroutine(Wait());
    } 

    IEnumerator Wait()
    {
        yield return new WaitForSeconds(5f);
        GoToMainMenu();
    }

    public void GoToMainMenu()
    {
        GameObject.FindGameObjectWithTag("LoaderManager").GetComponent<SceneChangingManager>().LoadScene("DrOffice");
    }
}
