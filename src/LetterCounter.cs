/*
 * Counts letters read and copies the count to the scene's ClassroomLevelManager on every
 * increment. When the count reaches six, it shows a door dialogue and marks all letters read.
 */
using UnityEngine;

public class LetterCounter : MonoBehaviour
{
    public int letterCount;
    private int maxLetters = 6;
    private DialogueTrigger doorAppearsDialogue;

    private readonly string[] doorAppears = {
        "There's a letter stuck in the drawer of the desk.",
        "I used to be really scared of math, but you always made it easy to understand.",
        "You hear the sound of a door unlocking.",
        "Up in the top right corner of the room, a door has appeared.",
        "Maybe it leads out of here?"

    };

    public void AddLetter()
    {
        letterCount++;
        var classroomLevelManager = FindObjectOfType<ClassroomLevelManager>();
        classroomLevelManager.letterCount = letterCount;

        // This is equality, not greater-or-equal, so the dialogue fires only on the step that
        // lands exactly on six; each such step adds another DialogueTrigger component.
        if (letterCount == maxLetters)
        {
            doorAppearsDialogue = gameObject.AddComponent<DialogueTrigger>();
            doorAppearsDialogue.dialogue = new Dialogue_Scripts.Dialogue("Ava, The Wisp", doorAppears);
            doorAppearsDialogue.TriggerDialogue();
            classroomLevelManager.allLettersRead = true;
        }
    }

    public void RemoveLetter()
    {
        letterCount--;
    }

    public int GetLetterCount()
    {
        return letterCount;
    }


}
