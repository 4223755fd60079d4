namespace PlayerInputsNS
{
    public static class PlayerInputs
    {
        /// <summary>
        /// Advances each action's press state by one frame; dt is the frame's unscaled time.
        /// </summary>
        public static void ProcessInputActions(MyInputAction[] actions, float dt)
        {
            foreach (MyInputAction action in actions)
            {
                action?.Advance(dt);
            }
        }
    }
}
