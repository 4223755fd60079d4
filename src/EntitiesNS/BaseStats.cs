/*
 * Holds an entity's base combat stats and scales four of them by the current emotion, which
 * subclasses supply. Each emotion raises one stat and lowers another by the same factor: anger
 * raises ATK and lowers MOV, fear does the reverse, sadness raises DEF and lowers SPD, joy does
 * the reverse. Setters divide by the factor in force at that moment, so the serialized fields keep
 * the unscaled value and a later emotion change rescales it.
 */
using System;
using UnityEngine;

namespace EntitiesNS
{
    using EmotionNS;

    [Serializable]
    public abstract class BaseStats
    {
        [SerializeField] protected float _atk = 1;
        [SerializeField] protected float _def = 1;
        [SerializeField] protected float _spd = 1;
        [SerializeField] protected float _mov = 1;
        [SerializeField] protected float _spRegen = 2;
        [SerializeField] protected float _hpRegen = 2;
        public float HP;
        public float SP;
        
        [SerializeField] protected float _emoRate = 0.05f;

        public abstract Emotion CurrentEmotion { get; }
        public abstract float EmotionAmount { get; }
        /// <summary>
        /// Rounds up, so any positive amount up to 1 counts as intensity 1, and 1.3 counts as 2.
        /// </summary>
        public virtual int EmotionIntensity
        {
            get => Mathf.CeilToInt(EmotionAmount);
        }

        /// <summary>
        /// f(n) = n + 1 - (n / (n + 1))
        /// </summary>
        private float ProcessIntensity(int n)
        {
            // n = 0 gives 1 (no change), 1 gives 1.5, 2 gives about 2.33, 3 gives 3.25, so the
            // boost grows a little less than linearly.
            return n + 1 - (n / (float)(n + 1));
        }
        

        public float ATK
        {
            get
            {
                float factor = 1;
                // Example: _atk = 1 with anger at amount 1.3 gives intensity 2 and ATK about 2.33;
                // fear at intensity 1 gives ATK 1 / 1.5, about 0.67.
                if (CurrentEmotion == Emotion.ANGER) factor = ProcessIntensity(EmotionIntensity);
                else if (CurrentEmotion == Emotion.FEAR) factor = 1 / ProcessIntensity(EmotionIntensity);
                return _atk * factor;
            }
            set
            {
                float factor = 1;
                if (CurrentEmotion == Emotion.ANGER) factor = ProcessIntensity(EmotionIntensity);
                else if (CurrentEmotion == Emotion.FEAR) factor = 1 / ProcessIntensity(EmotionIntensity);
                // Inverse of the getter: writing ATK = 3 under that anger stores about 1.29, so
                // reading ATK straight back returns 3.
                _atk = value / factor;
            }
        }

        public float DEF
        {
            get
            {
                float factor = 1;
                if (CurrentEmotion == Emotion.SAD) factor = ProcessIntensity(EmotionIntensity);
                else if (CurrentEmotion == Emotion.JOY) factor = 1 / ProcessIntensity(EmotionIntensity);
                return _def * factor;
            }
            set
            {
                float factor = 1;
                if (CurrentEmotion == Emotion.SAD) factor = ProcessIntensity(EmotionIntensity);
                else if (CurrentEmotion == Emotion.JOY) factor = 1 / ProcessIntensity(EmotionIntensity);
                _def = value / factor;
            }
        }

        public float SPD
        {
            get
            {
                float factor = 1;
                if (CurrentEmotion == Emotion.JOY) factor = ProcessIntensity(EmotionIntensity);
                else if (CurrentEmotion == Emotion.SAD) factor = 1 / ProcessIntensity(EmotionIntensity);
                return _spd * factor;
            }
            set
            {
                float factor = 1;
                if (CurrentEmotion == Emotion.JOY) factor = ProcessIntensity(EmotionIntensity);
                else if (CurrentEmotion == Emotion.SAD) factor = 1 / ProcessIntensity(EmotionIntensity);
                _spd = value / factor;
            }
        }

        public float MOV
        {
            get
            {
                float factor = 1;
                if (CurrentEmotion == Emotion.FEAR) factor = ProcessIntensity(EmotionIntensity);
                else if (CurrentEmotion == Emotion.ANGER) factor = 1 / ProcessIntensity(EmotionIntensity);
                return _mov * factor;
            }
            set
            {
                float factor = 1;
                if (CurrentEmotion == Emotion.FEAR) factor = ProcessIntensity(EmotionIntensity);
                else if (CurrentEmotion == Emotion.ANGER) factor = 1 / ProcessIntensity(EmotionIntensity);
                _mov = value / factor;
            }
        }

        public float SP_REGEN
        {
            // Regen and emotion rate are not scaled by emotion and have no setter; only the
            // serialized fields change them.
            get => _spRegen;
        }

        
        public float HP_REGEN
        {
            get => _hpRegen;
        }
        
        public float EMO_RATE
        {
            get => _emoRate;
        }

        /// <summary>
        /// Plain virtual auto-properties; nothing in this class ties HP or SP to them.
        /// </summary>
        public virtual float MAX_HP
        {
            get;
            set;
        }
        public virtual float MAX_SP
        {
            get;
            set;
        }
    }
}
