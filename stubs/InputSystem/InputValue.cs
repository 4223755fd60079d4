// Stand-in for the Input System (UnityEngine.InputSystem.InputValue): the value PlayerInput sends with an On<Action> message.
using System;
using System.Globalization;

namespace UnityEngine.InputSystem
{
    public class InputValue
    {
        private readonly object _value;

        /// <summary>value: a Vector2 (Move), a float (buttons: 1 pressed, 0 released) or a bool.</summary>
        public InputValue(object value) { _value = value; }

        /// <summary>The value as TValue; a bool reads as 1 or 0, a missing value as default.</summary>
        public TValue Get<TValue>()
        {
            object v = _value is bool b ? (b ? 1f : 0f) : _value;
            if (v == null) return default;
            if (v is TValue t) return t;
            return (TValue)Convert.ChangeType(v, typeof(TValue), CultureInfo.InvariantCulture);
        }

        /// <summary>A button at or past the 0.5 press point, a true bool, or a non-zero Vector2.</summary>
        public bool isPressed
        {
            get
            {
                switch (_value)
                {
                    case bool b: return b;
                    case Vector2 v: return v != Vector2.zero;
                    case null: return false;
                    default: return Convert.ToSingle(_value, CultureInfo.InvariantCulture) >= 0.5f;
                }
            }
        }
    }
}
