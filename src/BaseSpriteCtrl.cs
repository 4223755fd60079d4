/*
 * Base class for animation controllers that turn action states into ordered sequences of Animator
 * states. When an action state changes, the controller selects the matching AnimState, resets its
 * indices and direction, and calls PlayNextAnimation. PlayCurrAnimation builds the Animator state
 * name from the current entry, a direction suffix and a collective index, mirrors the flippable
 * objects for left-side directions, and plays it. Each unpaused FixedUpdate, CheckAnimation
 * detects when the playing state is nearly done and advances the sequence, which wraps or stops
 * according to the loop settings. animIndex always points one past the clip being played.
 */
using System.Collections.Generic;

using UnityEngine;

using SignalBusNS;
using StateMachineNS;
using Serializables;
using EntitiesNS;


public abstract class BaseSpriteCtrl : MonoBehaviour
{
    public static class Signals
    {
        public const string AnimationChange = "animationChange";
        public const string AnimStateChange = "animationStateChange";
        public const string AnimationEnd = "animationEnd";
        public const string AnimationLoop = "animationLoop";
    }

    [System.Serializable]
    public class AnimState
    {
        public string actionState;
        public bool isDirectional = false;
        public bool isCollective = false;
        public bool loop = false;
        public int loopCount = -1;
        public float speed = 1f;
        public string[] animations = new string[1];
    }

    // The followed parameters are reserved.
    public      SignalBus   signalBus = new SignalBus();
    public      Animator    animator;
    /// <summary>
    /// The full Animator state name last played, suffixes included, which CheckAnimation compares
    /// against.
    /// </summary>
    public      string      animStateName = "";
    public      string      currentAnimation = "";
    public      string      prevAnimation = "";
    public      AnimState   currentAnimObj;
    public      AnimState   prevAnimObj;
    /// <summary>
    /// Multiplies AnimState.speed each time a clip starts.
    /// </summary>
    public      float       speedMultiplier = 1f;
    public      int         animIndex;
    /// <summary>
    /// Counts completed repeats against loopCount.
    /// </summary>
    public      int         loopIndex;
    public      int         currDir;
    /// <summary>
    /// Appended to the state name for collective states.
    /// </summary>
    public      int         animSelfIndex;

    public Entity entity;

    /// <summary>
    /// These objects are mirrored horizontally for left-side directions.
    /// </summary>
    public SerialList<GameObject>           objectsFlippable = new SerialList<GameObject>();
    public SerialList<AnimState>            animationStates  = new SerialList<AnimState>();
    public Renderer[]                       renderersToColor = new Renderer[0];
    public SpriteRenderer                   spriteRendererToColor;

    protected abstract void CheckEmotion();
    protected virtual void Start()
    {
        if (!animator)
            animator = GetComponent<Animator>();
    }
    protected virtual void FixedUpdate()
    {
        if (GameManager.PlayState.isPaused)
            return;

        CheckAnimation();
    }

    // Checks Animation State
    public virtual void CheckAnimation()
    {
        float speed = animator.speed;
        // A speed of zero means the sequence has stopped, so there is nothing to advance.
        if (speed == 0)
            return;

        int layerCount = animator.layerCount;
        for (int layer = 0; layer < layerCount; layer++)
        {
            AnimatorStateInfo currentStateInfo = animator.GetCurrentAnimatorStateInfo(layer);
            // The 0.987 threshold advances just before the clip's normalized end. Stopping the
            // animator first keeps this check from firing again unless the next clip restores the
            // speed.
            if (currentStateInfo.IsName(animStateName) && currentStateInfo.normalizedTime >= 0.987f)
            {
                animator.speed = 0f;
                PlayNextAnimation();
            }
        }
    }
    public virtual bool HasAnimationState(string n)
    {
        foreach (AnimState state in animationStates)
        {
            if (state.actionState == n)
            {
                return true;
            }
        }
        return false;
    }
    public virtual AnimState GetAnimationState(string n)
    {
        foreach (AnimState state in animationStates)
        {
            if (state.actionState == n)
            {
                return state;
            }
        }
        return null;
    }

    // Begin playing the current animation
    public virtual bool PlayCurrAnimation()
    {
        bool flipX = false;
        
        if (currentAnimObj == null)
            return false;

        // An index past the end stops the animator instead of reading beyond the array.
        if (animIndex >= currentAnimObj.animations.Length)
        {
            animator.speed = 0f;
            return false;
        }

        animator.speed = currentAnimObj.speed * speedMultiplier;

        // Set the animation name.
        animStateName = currentAnimObj.animations[animIndex];

        // Store animation name activities.
        prevAnimation    = currentAnimation;
        currentAnimation = animStateName;

        // Tack on the directional naming of T, TR, R, BR, B if applicable, flipping for the left side.
        if (currentAnimObj.isDirectional)
        {
            switch (currDir)
            {
                case GameManager.DIR_IND_TOP:
                    animStateName += "-T";
                    break;
                case GameManager.DIR_IND_TOP_RIGHT:
                    animStateName += "-TR";
                    break;
                case GameManager.DIR_IND_RIGHT:
                    animStateName += "-R";
                    break;
                case GameManager.DIR_IND_BOTTOM_RIGHT:
                    animStateName += "-BR";
                    break;
                case GameManager.DIR_IND_BOTTOM:
                    animStateName += "-B";
                    break;
                case GameManager.DIR_IND_BOTTOM_LEFT:
                    animStateName += "-BR";
                    flipX = true;
                    break;
                case GameManager.DIR_IND_LEFT:
                    animStateName += "-R";
                    flipX = true;
                    break;
                case GameManager.DIR_IND_TOP_LEFT:
                    animStateName += "-TR";
                    flipX = true;
                    break;
                default:
                    break;
            }
        }

        // Example: "idle-R" with an animSelfIndex of 2 becomes "idle-R-2".
        if (currentAnimObj.isCollective)
            animStateName = animStateName + "-" + animSelfIndex;

        // Flip character.
        foreach (GameObject obj in objectsFlippable)
        {
            if (obj)
            {
                Vector3 scale = obj.transform.localScale;
                if (flipX)
                {
                    // Using Abs keeps the scale's magnitude, so repeated calls set the sign rather
                    // than toggle it.
                    scale.x = Mathf.Abs(scale.x) * -1f;
                }
                else
                {
                    scale.x = Mathf.Abs(scale.x) * 1f;
                }
                obj.transform.localScale = scale;
            }
        }

        // Set Sprite State
        animator.Play(animStateName);

        return true;
    }
    public virtual bool PlayNextAnimation()
    {
        if (currentAnimObj == null)
            return false;

        // Play Current Animation then increment index
        bool played = true;

        // When the sequence is exhausted, a negative loopCount restarts it, and a non-negative one
        // restarts it while loopIndex is below loopCount; otherwise playback stops. Example: 3
        // clips with a loopCount of 1 play through twice and then stop.
        if (animIndex >= currentAnimObj.animations.Length)
        {
            if (currentAnimObj.loop)
            {
                if (currentAnimObj.loopCount < 0)
                {
                    animIndex = 0;
                }
                else if (loopIndex < currentAnimObj.loopCount)
                {
                    animIndex = 0;
                    loopIndex++;
                }
                else
                {
                    played = false;
                }
            }
            else
            {
                played = false;
            }
        }

        if (!played)
        {
            animator.speed = 0f;
            return false;
        }

        bool returnVal = PlayCurrAnimation();

        // Incrementing after playing keeps animIndex one past the current clip.
        animIndex++;

        return returnVal;
    }
    /// <summary>
    /// Unknown names leave the current state untouched. Otherwise the indices are reset so the new
    /// sequence starts from its first clip, and the direction is captured.
    /// </summary>
    protected virtual void SetAnimationObject(string n)
    {
        if (!HasAnimationState(n))
            return;

        AnimState animState = GetAnimationState(n);

        if (GetAnimationState(n) == null)
            return;

        prevAnimation = currentAnimation;
        prevAnimObj = currentAnimObj;
        currentAnimObj = animState;
        animIndex = 0;
        loopIndex = 0;

        currDir = GetDirectionIndex();
    }
    // Get the current direction index. This represents the returned direction.
    protected virtual int GetDirectionIndex()
    {
        // Requires entity to be assigned.
        return GameManager.GetDirectionIndex(entity.FacingDirection);
    }

    protected virtual void OnActionStateChange(Dictionary<string, object> data)
    {
        if (data == null) // Could not find data
        {
            return;
        }

        // Expects the "new" entry to hold a State. If its name matches no AnimState,
        // PlayNextAnimation continues the previous sequence from its current index.
        State newState = (State) data["new"];
        SetAnimationObject(newState.name);   // Change the AnimationObject
        PlayNextAnimation();
    }
    protected virtual void OnFacingDirectionChange()
    {
        int index = GetDirectionIndex();

        // Plays the current clip again, in the new direction, only when the direction index
        // actually changes. animIndex points past the clip that is playing.
        if (currDir != index)
        {
            currDir = index;
            animIndex = Mathf.Max(animIndex - 1, 0);
            PlayNextAnimation();
        }
    }
}
