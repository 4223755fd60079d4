/*
 * Drives the on-screen dialogue box from a queue of sentences. StartDialogue fills the queue from
 * a Dialogue, shows the first line and announces the start. DisplayNextSentence then shows one
 * line per call, whether called from outside or from a timeout it schedules itself, and hides the
 * box once the queue is empty. SkipDialogue empties the queue and cancels the timeout before
 * hiding; ClearDialogue only hides, leaving queue and timeout as they are. Start creates the queue
 * and resolves the text objects, so it must have run before StartDialogue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dialogue_Scripts
{
    public class DialogueManager : MonoBehaviour
    {
        
        private Queue<string> sentences;

        public bool isEmpty;

        [SerializeField] 
        private GameObject nameText;
        [SerializeField]
        private GameObject dialogueText;
        private string _name;
        private bool cutscene;

        public GameObject dialogueBox;

        public float dialogueWaitTime = 20;
        /// <summary>
        /// Handle of the pending auto-advance; each shown sentence cancels the previous timeout
        /// before scheduling its own.
        /// </summary>
        TimerInstance dialogueTimer;

        // Start is called before the first frame update
        void Start()
        {            
            if (!nameText) {
                // Fallback when not set in the inspector: looks among the dialogue box's direct
                // children by tag.
                nameText = FindGameObjectInChildWithTag(dialogueBox, "Name");
            }
            if (!dialogueText) {
                dialogueText = FindGameObjectInChildWithTag(dialogueBox, "Dialogue");
            }

            nameText.GetComponent<Text>().text = "";
            dialogueText.GetComponent<Text>().text = "";
            sentences = new Queue<string>();
        }

        public void StartDialogue(Dialogue dialogue, string name)
        {
            if (!dialogueBox.activeSelf) dialogueBox.SetActive(true); // Make sure the dialogue box is enabled

            // Drops lines left over from a dialogue that was still running.
            if (sentences != null && sentences.Count > 0)
                sentences.Clear();

            cutscene = dialogue.cutscene;
            _name = name;
            isEmpty = false;
            nameText.GetComponent<Text>().text = dialogue.name;

            foreach (string sentence in dialogue.sentences)
            {
                // Null entries are skipped rather than shown as blank lines.
                if(sentence != null) sentences.Enqueue(sentence);
            }

            DisplayNextSentence();

            if (cutscene)
            {
                GameManager.PlayState.EnterCutScene();
            }

            GameManager.SignalBus.Emit<Dialogue>(GameManager.Signals.StartDialogue, dialogue);
        }


        public void DisplayNextSentence()
        {
            
            // Reached when no lines are left, including by the final timeout: with three
            // sentences, the default wait of 20 and no manual advance, lines show at 0, 20 and 40,
            // and this branch hides the box at 60.
            if (sentences != null && sentences.Count == 0)
            {
                if (cutscene)
                    GameManager.PlayState.ExitCutScene();
                nameText.GetComponent<Text>().text = "";
                dialogueText.GetComponent<Text>().text = "";
                dialogueBox.SetActive(false);
                return;
            }

            string sentence = sentences.Dequeue();
            dialogueText.GetComponent<Text>().text = sentence;

            // Restart the dialogue timer

            dialogueTimer?.manager?.ClearInstance(dialogueTimer);

            dialogueTimer = GameManager.Timer.SetTimeout(() => DisplayNextSentence(), dialogueWaitTime, TimeProcessMode.IDLE);

            // Sent after the dequeue, so listeners get only the lines still waiting, not the one
            // on screen.
            GameManager.SignalBus.Emit<Queue<string>>(GameManager.Signals.NextSentence, sentences);
        }

        public void SkipDialogue()
        {
            // The sentences left and their pending advance go with the box.
            sentences.Clear();
            dialogueTimer?.manager?.ClearInstance(dialogueTimer);
            if(cutscene)
                GameManager.PlayState.ExitCutScene();
            nameText.GetComponent<Text>().text = "";
            dialogueText.GetComponent<Text>().text = "";
            dialogueBox.SetActive(false);
        }

        public void ClearDialogue()
        {
            if (cutscene)
                GameManager.PlayState.ExitCutScene();
            nameText.GetComponent<Text>().text = "";
            dialogueText.GetComponent<Text>().text = "";
            dialogueBox.SetActive(false);
        }

        /// <summary>
        /// Finds the first direct child carrying the given tag.
        /// </summary>
        /// <param name="parent">Parent object. Not activeself</param>
        /// <param name="tag">Tag to look for</param>
        public static GameObject FindGameObjectInChildWithTag(GameObject parent, string tag)
        {
            
            Transform t = parent.transform;

            // GetChild lists inactive children too, so this works while the box is hidden.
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
}
