using UnityEngine;

/// <summary>
/// <c>Interactable</c> is a component, usually placed on a parent object
/// whose children are various objects that share similar functions, but are treated
/// as different entities and can have individual values, but global functions.
/// <c>Interactable</c> is build to represent this scenario properly on a component level.
/// Generally children will store values and parents will store functions.
/// Example: <c>DoodadTV</c>'s in scene, each TV can have its own prompt and canvas,
/// but in general, their functions are the same, <c>asleep</c> allows them to sleep,
/// <c>run-away</c> allows them to run away, or even, <c>destroy</c> will destroy
/// all of the TV's in the scene at once.
/// </summary>
public interface IInteractables
{
    /// <summary>
    /// This <c>Interactable</c> object's prompt. It may also be changed.
    /// This <c>Interactable</c> prompt will be shown when the <c>Interactor</c> collides
    /// with the <c>Interactable</c> object. This can be changed. Example: <c>Doodad</c> is off,
    /// prompts light up, as the <c>Doodad</c> is turned on, the prompts will change to off.
    /// </summary>
    string InteractionPrompt { get; }

    /// <summary>
    /// <c>Canvas</c> object will be enabled or disabled, depending on <c>Interactor</c> triggers.
    /// Example: <c>Canvas</c> is displayed when the <c>Interactor</c> overlaps with
    /// the <c>Interactable</c>'s trigger.
    /// </summary>
    GameObject canvas { get; }

    /// <summary>
    /// When this is set to false, all functions are available. When it is <c>set</c>
    /// to true, function observes a one time only condition. This is sometimes meant
    /// to control the dependency network of <c>Interactable</c> objects
    /// - controlling balance and integrity.
    /// </summary>
    bool Interacted { get; set; }

    /// <summary>
    /// <c>Interact</c> is a function that should return true if the function has been accepted as
    /// a call to <c>Interactable</c> and false otherwise. Example: The <c>Doodad</c> is of generator type.
    /// It is generator type because I can use it to generate <c>Player</c> input data. <c>Interact</c> is
    /// called and is <c>true</c> if the input data generation works and it returns
    /// <c>false</c> otherwise, because maybe <c>Doodad</c> is turned off, or has battery dead.
    /// </summary>
    /// <param name="interactor">The <c>Interactor</c> that fired this trigger.</param>
    bool Interact(Interactor interactor);

    /// <summary>
    /// This interface sits in the global namespace and takes an Interactor, unlike
    /// EntitiesNS.IInteractable, which takes an IActor. Wait takes its duration in seconds.
    /// </summary>
    void Wait(float seconds);
}
