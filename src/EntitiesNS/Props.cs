using UnityEngine;

namespace EntitiesNS
{
    using EmotionNS;

    /// <summary>
    /// A Touchable Statue that can be activated/triggered 
    /// using another compatible Projectile type.
    /// </summary>
    public abstract class TouchableObject : MonoBehaviour, ITouchable
    {
        /// <summary>
        /// Empty hook. Subclasses override it to react to a touch.
        /// </summary>
        public virtual void DoTouch() { }
        public abstract Collider2D[] TouchBoxes { get; }
        public abstract Collider2D TouchBox { get; }
        /// <summary>
        /// Returns whether the touch by the given actor at that position was accepted.
        /// </summary>
        public abstract bool TouchBy(IActor toucher, Vector2 position);
    }


    /// <summary>
    /// An Interactable Statue that can be activated/triggered using 
    /// an IInteractor (e.g. an Entity).  As it inherits TouchableObject, 
    /// the statue can be activated by bumping into it or being hit
    /// with a compatible Projectile type.
    /// </summary>
    public abstract class InteractableObject : TouchableObject, IInteractable
    {
        public virtual void DoInteract() { }
        public abstract Collider2D InteractBox { get; }
        public abstract Collider2D[] InteractBoxes { get; }
        /// <summary>
        /// Returns whether the interaction by the given actor was accepted.
        /// </summary>
        public abstract bool InteractBy(IActor interactor);
    }

    /// <summary>
    /// PropObject should exist mostly on self-sustained objects 
    /// that have no ability to interact with the world.
    /// </summary>
    public abstract class PropObject : TouchableObject
    {
        /// <summary>
        /// Called with the new emotion so the prop can update itself.
        /// </summary>
        public abstract void OnEmotionChange(Emotion newEmotion);
    }
}
