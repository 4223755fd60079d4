/*
 * Names input press stages; UNPRESSED is zero, the default value.
 */
namespace PlayerInputsNS
{
    public enum InputPress
    {
        UNPRESSED = 0,
        PRE_PRESS = 1,
        PRESS = 2,
        POST_PRESS = 3,
        DOWN = 4,
        UP = 5,
        RELEASE = 6
    }
}
