namespace EntitiesNS
{
    /// <summary>
    /// The settings parameter of IDialoger.SpeakDialogue. Nothing implements IDialoger yet, so it
    /// holds nothing.
    /// </summary>
    public class DialogueSettings
    {
    }
}
