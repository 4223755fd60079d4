/*
 * Counts teddies found and copies the count to the scene's GracieLevelManager on every increment.
 * When the count reaches six, it shows a closing dialogue spoken as Ellie. Unlike LetterCounter,
 * it sets no completion flag on the level manager.
 */
using UnityEngine;

public class TeddieCounter : MonoBehaviour
{
    public int teddieCount;
    private int maxTeddies = 6;
    private DialogueTrigger doorAppearsDialogue;

    private readonly string[] doorAppears = {
        "There's a photo album tucked below these teddies.",
        "This is the photo album I gave Gracie on her tenth birthday.",
        "All it has is pictures of us at the carnival.",
        "She once said that was the best day of her life.",
        "The only day she wouldn't know anyone who could pick on her.",
        "A door opened and you have permanently unlocked Sadness."

    };

    public void AddTeddie()
    {
        teddieCount++;
        GracieLevelManager gracieLevelManager = FindObjectOfType<GracieLevelManager>();
        gracieLevelManager.teddieCount = teddieCount;

        // Fires only on the step that lands exactly on six, and adds a new DialogueTrigger
        // component each time it does.
        if (teddieCount == maxTeddies)
        {
            doorAppearsDialogue = gameObject.AddComponent<DialogueTrigger>();
            doorAppearsDialogue.dialogue = new Dialogue_Scripts.Dialogue("Ellie", doorAppears);
            doorAppearsDialogue.TriggerDialogue();
        }
    }

    public void RemoveTeddie()
    {
        teddieCount--;
    }

    public int GetTeddieCount()
    {
        return teddieCount;
    }


}
