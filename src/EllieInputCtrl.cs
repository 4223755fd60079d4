/*
 * Feeds Unity Input System messages into the controller's named input actions, which the action
 * and move controllers read by name. Each handler stores the raw value with Set, then on a press
 * calls ResetPress followed by Press, and on a release calls Release. CheckPlayStateInputs
 * advances every action with unscaled frame time, independent of Time.timeScale. The four emotion
 * handlers share a single EmotionChange action and store which emotion was chosen in it, and two
 * of them depend on a room preference for JOY or ANGER while the other two depend on a second room
 * preference for SAD or FEAR.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using PlayerInputsNS;
using System.Linq;
using GameObjectExt;
using EmotionNS;

public class EllieInputCtrl : BaseInputCtrl
{
    public EllieEntity Ellie => entity as EllieEntity;
    /// <summary>
    /// The values are copied into an array before the entity check, and processing stops if the
    /// entity is not an EllieEntity.
    /// </summary>
    protected override void CheckPlayStateInputs()
    {
        float dt = Time.unscaledDeltaTime;
        var inputActions = inputs.Values.ToArray();

        if (!Ellie) return;
        PlayerInputs.ProcessInputActions(inputActions, dt);
    }

    private void OnMove(InputValue val)
    {
        // Messages for actions missing from the inputs dictionary are ignored, so indexing below
        // cannot throw KeyNotFoundException.
        if (!inputs.ContainsKey("Move")) return;

        Vector2 moveValue = val.Get<Vector2>();
        inputs["Move"].Set(moveValue);

        // Every non-zero stick value re-triggers a press, and only a zero vector releases Move.
        if (moveValue != Vector2.zero)
        {
            inputs["Move"].ResetPress();
            inputs["Move"].Press();
        }
        else
            inputs["Move"].Release();
    }
    private void OnDash(InputValue val)
    {
        if (!inputs.ContainsKey("Dash")) return;

        // For a button the Input System reports 1 when pressed and 0 when released; isPressed
        // decides between press and release.
        float pressed = val.Get<float>();
        inputs["Dash"].Set(pressed);

        if (val.isPressed)
        {
            inputs["Dash"].ResetPress();
            inputs["Dash"].Press();
        }
        else
            inputs["Dash"].Release();
    }

    private void OnAttack(InputValue val)
    {
        if (!inputs.ContainsKey("Attack")) return;

        float pressed = val.Get<float>();
        inputs["Attack"].Set(pressed);

        if (val.isPressed)
        {
            inputs["Attack"].ResetPress();
            inputs["Attack"].Press();
        }
        else
            inputs["Attack"].Release();
    }

    private void OnBlock(InputValue val)
    {
        if (!inputs.ContainsKey("Block")) return;

        float pressed = val.Get<float>();
        inputs["Block"].Set(pressed);

        if (val.isPressed)
        {
            inputs["Block"].ResetPress();
            inputs["Block"].Press();
        }
        else
            inputs["Block"].Release();
    }

    private void OnRange(InputValue val)
    {
        if (!inputs.ContainsKey("Range")) return;

        float pressed = val.Get<float>();
        inputs["Range"].Set(pressed);

        if (val.isPressed)
        {
            inputs["Range"].ResetPress();
            inputs["Range"].Press();
        }
        else
            inputs["Range"].Release();
    }

    private void OnBreathe(InputValue val)
    {
        if (!inputs.ContainsKey("Breathe")) return;

        float pressed = val.Get<float>();
        inputs["Breathe"].Set(pressed);

        if (val.isPressed)
        {
            inputs["Breathe"].ResetPress();
            inputs["Breathe"].Press();
        }
        else
            inputs["Breathe"].Release();
    }

    private void OnInteract(InputValue val)
    {
        if (!inputs.ContainsKey("Interact")) return;

        float pressed = val.Get<float>();
        inputs["Interact"].Set(pressed);

        if (val.isPressed)
        {
            inputs["Interact"].ResetPress();
            inputs["Interact"].Press();
        }
        else
            inputs["Interact"].Release();
    }

    private void OnEmotionJoy(InputValue val)
    {
        if (!inputs.ContainsKey("EmotionChange")) return;

        // When preference Room1 is "JOY" or emotionsInfinite is "yes", 1 joy is granted first, on
        // both press and release. That can lift the fill to the level of 1 that
        // EllieActionCtrl.CheckActions needs before it switches emotion.
        if (PlayerPrefs.GetString("Room1") == "JOY" || PlayerPrefs.GetString("emotionsInfinite") == "yes")
        {
            Ellie.GainEmotion(Emotion.JOY, 1f);
        }

        // Storing the enum value is what lets CheckActions read the chosen emotion with
        // Get<Emotion>().
        inputs["EmotionChange"].Set(Emotion.JOY);

        if (val.isPressed)
        {
            inputs["EmotionChange"].ResetPress();
            inputs["EmotionChange"].Press();
        }
        else
            inputs["EmotionChange"].Release();
    }
    private void OnEmotionAnger(InputValue val)
    {
        if (!inputs.ContainsKey("EmotionChange")) return;

        // Anger is granted under the same Room1 preference, with value "ANGER".
        if (PlayerPrefs.GetString("Room1") == "ANGER" || PlayerPrefs.GetString("emotionsInfinite") == "yes")
        {
            Ellie.GainEmotion(Emotion.ANGER, 1f);
        }

        inputs["EmotionChange"].Set(Emotion.ANGER);

        if (val.isPressed)
        {
            inputs["EmotionChange"].ResetPress();
            inputs["EmotionChange"].Press();
        }
        else
            inputs["EmotionChange"].Release();
    }
    private void OnEmotionSad(InputValue val)
    {
        if (!inputs.ContainsKey("EmotionChange")) return;

        // Sad and fear depend on preference Room2 instead of Room1.
        if (PlayerPrefs.GetString("Room2") == "SAD" || PlayerPrefs.GetString("emotionsInfinite") == "yes")
        {
            Ellie.GainEmotion(Emotion.SAD, 1f);
        }

        inputs["EmotionChange"].Set(Emotion.SAD);

        if (val.isPressed)
        {
            inputs["EmotionChange"].ResetPress();
            inputs["EmotionChange"].Press();
        }
        else
            inputs["EmotionChange"].Release();
    }
    private void OnEmotionFear(InputValue val)
    {
        if (!inputs.ContainsKey("EmotionChange")) return;

        if (PlayerPrefs.GetString("Room2") == "FEAR" || PlayerPrefs.GetString("emotionsInfinite") == "yes")
        {
            Ellie.GainEmotion(Emotion.FEAR, 1f);
        }

        inputs["EmotionChange"].Set(Emotion.FEAR);

        if (val.isPressed)
        {
            inputs["EmotionChange"].ResetPress();
            inputs["EmotionChange"].Press();
        }
        else
            inputs["EmotionChange"].Release();
    }
}
