using System;

namespace PlayerInputsNS
{
    /// <summary>
    /// One named input (Move, Dash, Attack, ...) with its last value and press state. The input
    /// handlers call Press and Release; PlayerInputs.ProcessInputActions advances the state once per
    /// frame: Press → PRE_PRESS → PRESS (one frame, IsJustPressed) → DOWN while held;
    /// Release → RELEASE → UP for upTime seconds → UNPRESSED. POST_PRESS is not used.
    /// </summary>
    [Serializable]
    public class MyInputAction
    {
        public string name;

        /// <summary>
        /// How long IsUp stays true after a release, so that a reader that skipped some frames
        /// (CheckActions returns early while Block or Breathe is held) still sees it.
        /// </summary>
        public float upTime = 0.25f;

        private object value;
        private InputPress state;
        private bool releasePending;
        private float upElapsed;

        public void Set(object value)
        {
            this.value = value;
        }

        /// <summary>
        /// The last value set, or default when none of type T was set.
        /// </summary>
        public T Get<T>()
        {
            return value is T v ? v : default;
        }

        public void Press()
        {
            if (!IsPressed())
            {
                state = InputPress.PRE_PRESS;
                releasePending = false;
            }
        }

        /// <summary>
        /// A release before the press has had its PRESS frame waits for it, so a quick tap still
        /// counts once.
        /// </summary>
        public void Release()
        {
            if (state == InputPress.PRE_PRESS || state == InputPress.PRESS)
            {
                releasePending = true;
            }
            else if (state == InputPress.DOWN)
            {
                state = InputPress.RELEASE;
            }
        }

        public void ResetPress()
        {
            state = InputPress.UNPRESSED;
            releasePending = false;
        }

        public bool IsPressed()
        {
            return state == InputPress.PRE_PRESS || state == InputPress.PRESS || state == InputPress.DOWN;
        }

        public bool IsJustPressed()
        {
            return state == InputPress.PRESS;
        }

        public bool IsDown()
        {
            return state == InputPress.PRESS || state == InputPress.DOWN;
        }

        public bool IsUp()
        {
            return state == InputPress.RELEASE || state == InputPress.UP;
        }

        internal void Advance(float dt)
        {
            switch (state)
            {
                case InputPress.PRE_PRESS:
                    state = InputPress.PRESS;
                    break;
                case InputPress.PRESS:
                    state = releasePending ? InputPress.RELEASE : InputPress.DOWN;
                    releasePending = false;
                    break;
                case InputPress.RELEASE:
                    state = InputPress.UP;
                    upElapsed = 0f;
                    break;
                case InputPress.UP:
                    upElapsed += dt;
                    if (upElapsed >= upTime)
                    {
                        state = InputPress.UNPRESSED;
                    }
                    break;
            }
        }
    }
}
