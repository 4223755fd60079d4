/*
 * Tracks an entity's current emotion and its strength in amount, plus one stored fill gauge for
 * each non-neutral emotion. GainEmotion and SetEmotionFill fill the gauges. SwitchEmotion spends a
 * full gauge to make that emotion current and puts the old amount back into the old emotion's
 * gauge. LoseEmotion drains amount and falls back to NEUTRAL at zero, and ResetEmotion clears
 * everything. Changes of the current emotion are sent on signalBus as EmotionChange, and resets as
 * EmotionReset.
 */
using System.Collections.Generic;
using UnityEngine;
using EntitiesNS;
using SignalBusNS;

namespace EmotionNS
{
    [System.Serializable]
    public class EmotionModel
    {
        /// <summary>
        /// GainEmotion and SetEmotionFill keep each gauge within 0 to 1, and SwitchEmotion needs a
        /// gauge of at least 1 before it spends it.
        /// </summary>
        [System.Serializable]
        public struct EmotionFill
        {
            public float JOY;
            public float ANGER;
            public float SAD;
            public float FEAR;
        }
        /// <summary>
        /// Each model builds its own bus, so listeners subscribe on this instance; any signal sent
        /// from a constructor fires before a caller can subscribe.
        /// </summary>
        public SignalBus signalBus = new SignalBus();
        public static class Signals
        {
            public const string EmotionChange = "emotionChange";
            public const string EmotionReset  = "emotionReset";
        }
        /// <summary>
        /// Has no upper clamp, so repeated switches to the same emotion can raise it past 1.
        /// </summary>
        public float amount;
        /// <summary>
        /// Writing this field directly skips the change signal; LoseEmotion and SwitchEmotion do so
        /// and then emit the signal themselves.
        /// </summary>
        public Emotion _currEmotion;
        public Emotion CurrentEmotion
        {
            get => _currEmotion;
            // Emits only when the value actually differs, with a payload keyed "old" and "new".
            set
            {
                Emotion old = _currEmotion;
                _currEmotion = value;
                if (old != _currEmotion)
                    signalBus.Emit(Signals.EmotionChange, new Dictionary<string, Emotion>
                    {
                        { "old", old },
                        { "new", _currEmotion },
                    });
            }
        }
        public EmotionFill emotionfill = new EmotionFill
        {
            JOY = 0.0f,
            ANGER = 0.0f,
            SAD = 0.0f,
            FEAR = 0.0f
        };
        public EmotionModel()
        {
            // _currEmotion already defaults to NEUTRAL, so this assignment emits nothing.
            CurrentEmotion = Emotion.NEUTRAL;
            amount = 0.0f;
        }
        public EmotionModel(Emotion emotion)
        {
            CurrentEmotion = emotion;
            amount = 1.0f;
        }
        public EmotionModel(Emotion emotion, float amt)
        {
            CurrentEmotion = emotion;
            amount = amt;
        }
        /// <summary>
        /// Returns 1 for the opposite pairs JOY/SAD and ANGER/FEAR in either order, -1 for the same
        /// non-neutral emotion, and 0 otherwise, including any pair with NEUTRAL; for example
        /// (FEAR, ANGER) gives 1, (JOY, JOY) gives -1 and (JOY, ANGER) gives 0.
        /// </summary>
        public static int CompareEmotion(Emotion left, Emotion right)
        {
            if (left == right)
                return left == Emotion.NEUTRAL ? 0 : -1;
            return (left == Emotion.JOY && right == Emotion.SAD)
                || (left == Emotion.ANGER && right == Emotion.FEAR)
                || (left == Emotion.SAD && right == Emotion.JOY)
                || (left == Emotion.FEAR && right == Emotion.ANGER) ? 1 : 0;
        }
        /// <summary>
        /// A negative inc lowers the gauge, and the clamp stops it at 0 or 1, so 0.8 plus 0.5 gives
        /// 1; NEUTRAL matches no case and changes nothing.
        /// </summary>
        public void GainEmotion(Emotion emotion, float inc)
        {
            switch (emotion)
            {
                case Emotion.JOY:
                    emotionfill.JOY += inc;
                    emotionfill.JOY = Mathf.Clamp(emotionfill.JOY, 0, 1);
                    break;
                case Emotion.ANGER:
                    emotionfill.ANGER += inc;
                    emotionfill.ANGER = Mathf.Clamp(emotionfill.ANGER, 0, 1);
                    break;
                case Emotion.SAD:
                    emotionfill.SAD += inc;
                    emotionfill.SAD = Mathf.Clamp(emotionfill.SAD, 0, 1);
                    break;
                case Emotion.FEAR:
                    emotionfill.FEAR += inc;
                    emotionfill.FEAR = Mathf.Clamp(emotionfill.FEAR, 0, 1);
                    break;
            }
        }
        public void LoseEmotion(float dec)
        {
            // With the "emotionsInfinite" preference set to "yes", amount never drains.
            if (PlayerPrefs.HasKey("emotionsInfinite") && PlayerPrefs.GetString("emotionsInfinite") == "yes")
                return;
            
            float newAmount = amount - dec;
            Emotion oldEmotion = CurrentEmotion;
            // Drops to NEUTRAL at or below zero, so amount 0.3 minus 0.5 gives 0 and NEUTRAL; a
            // negative dec raises amount instead, and the gauges are left as they are.
            if (newAmount <= 0)
            {
                newAmount = 0;
                _currEmotion = Emotion.NEUTRAL;
            }
            amount = newAmount;
            if (oldEmotion != CurrentEmotion)
            {
                signalBus.Emit(Signals.EmotionChange, new Dictionary<string, Emotion>
                {
                    { "old", oldEmotion },
                    { "new", CurrentEmotion },
                });
                // EmotionChange listeners get two calls here: one with the old/new dictionary and
                // one with the bare new Emotion.
                signalBus.Emit(Signals.EmotionChange, CurrentEmotion);
            }
        }
        public void ResetEmotion()
        {
            amount = 0.0f;
            // If the emotion was not NEUTRAL, the setter emits EmotionChange before the gauges are
            // cleared and before EmotionReset fires.
            CurrentEmotion = Emotion.NEUTRAL;
            emotionfill.JOY = 0;
            emotionfill.ANGER = 0;
            emotionfill.SAD = 0;
            emotionfill.FEAR = 0;
            signalBus.Emit(Signals.EmotionReset);
        }
        /// <summary>
        /// Example: current ANGER with amount 0.4 and a JOY gauge of 1 leaves JOY at 0, ANGER's
        /// gauge at 0.4 and amount at 1. A NEUTRAL target matches no case, so it puts the amount
        /// into the old emotion's gauge and sets amount to 0.
        /// </summary>
        public void SwitchEmotion(Emotion emotion)
        {
            Emotion oldEmotion = CurrentEmotion;
            float amt = 0;
            switch (emotion)
            {
                case Emotion.JOY:
                    if (emotionfill.JOY < 1) return;
                    amt = emotionfill.JOY;
                    // Subtracts exactly 1, so a gauge clamped at 1 ends at 0.
                    emotionfill.JOY--;
                    break;
                case Emotion.ANGER:
                    if (emotionfill.ANGER < 1) return;
                    amt = emotionfill.ANGER;
                    emotionfill.ANGER--;
                    break;
                case Emotion.SAD:
                    if (emotionfill.SAD < 1) return;
                    amt = emotionfill.SAD;
                    emotionfill.SAD--;
                    break;
                case Emotion.FEAR:
                    if (emotionfill.FEAR < 1) return;
                    amt = emotionfill.FEAR;
                    emotionfill.FEAR--;
                    break;
            }
            // Set only once the gauge has passed; the change signals follow below.
            _currEmotion = emotion;
            // Switching to the emotion already current adds to amount: 0.5 plus a full gauge gives
            // 1.5.
            if (oldEmotion == CurrentEmotion) amount += amt;
            else
            {
                // Overwrites the old emotion's gauge with amount, unclamped; an old NEUTRAL has no
                // gauge, so its amount is dropped.
                switch (oldEmotion)
                {
                    case Emotion.JOY:
                        emotionfill.JOY = amount;
                        break;
                    case Emotion.ANGER:
                        emotionfill.ANGER = amount;
                        break;
                    case Emotion.SAD:
                        emotionfill.SAD = amount;
                        break;
                    case Emotion.FEAR:
                        emotionfill.FEAR = amount;
                        break;
                }
                amount = amt;
            }
            if (oldEmotion != CurrentEmotion)
            {
                signalBus.Emit(Signals.EmotionChange, new Dictionary<string, Emotion>
                {
                    { "old", oldEmotion },
                    { "new", CurrentEmotion },
                });
                signalBus.Emit(Signals.EmotionChange, CurrentEmotion);
            }
        }
        public float GetEmotionFill(Emotion emotion)
        {
            switch (emotion)
            {
                case Emotion.JOY:
                    return emotionfill.JOY;
                case Emotion.ANGER:
                    return emotionfill.ANGER;
                case Emotion.SAD:
                    return emotionfill.SAD;
                case Emotion.FEAR:
                    return emotionfill.FEAR;
            }
            // NEUTRAL has no gauge and reads as 0.
            return 0;
        }
        /// <summary>
        /// Overwrites the gauge, then clamps it to 0 through 1; NEUTRAL is ignored.
        /// </summary>
        public void SetEmotionFill(Emotion emotion, float fill)
        {
            switch (emotion)
            {
                case Emotion.JOY:
                    emotionfill.JOY = fill;
                    emotionfill.JOY = Mathf.Clamp(emotionfill.JOY, 0, 1);
                    break;
                case Emotion.ANGER:
                    emotionfill.ANGER = fill;
                    emotionfill.ANGER = Mathf.Clamp(emotionfill.ANGER, 0, 1);
                    break;
                case Emotion.SAD:
                    emotionfill.SAD = fill;
                    emotionfill.SAD = Mathf.Clamp(emotionfill.SAD, 0, 1);
                    break;
                case Emotion.FEAR:
                    emotionfill.FEAR = fill;
                    emotionfill.FEAR = Mathf.Clamp(emotionfill.FEAR, 0, 1);
                    break;
            }
        }
    }
}
