namespace StateMachineNS
{
    /// <summary>
    /// One named state of a StateMachine; the name is the entity's State enum member name.
    /// </summary>
    public class State
    {
        public readonly string name;

        public State(string name)
        {
            this.name = name;
        }
    }
}
