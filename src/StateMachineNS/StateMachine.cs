using System.Collections.Generic;
using SignalBusNS;

namespace StateMachineNS
{
    /// <summary>
    /// States keyed by name, joined by directed edges. A switch happens only along an edge from the
    /// current state; there are no implicit self-edges, so a DEAD enemy cannot "switch" to DEAD
    /// again and a repeated SwitchToState("MOVE") does not restart the animation. Each switch
    /// emits "stateChange" with {"old", "new"} States on signalBus.
    /// </summary>
    public class StateMachine
    {
        public SignalBus signalBus = new SignalBus();

        private Dictionary<string, State> states = new Dictionary<string, State>();
        private Dictionary<string, HashSet<string>> edges = new Dictionary<string, HashSet<string>>();
        private State currentState;

        public State CurrentState => currentState;

        public StateMachine(string initialState)
        {
            currentState = GetOrCreate(initialState);
        }

        public void CreateStates(string[] names)
        {
            foreach (string name in names)
            {
                GetOrCreate(name);
            }
        }

        /// <summary>
        /// One source to many targets.
        /// </summary>
        public void ConnectStates(string from, string[] to)
        {
            foreach (string target in to)
            {
                Connect(from, target);
            }
        }

        /// <summary>
        /// Many sources to one target.
        /// </summary>
        public void ConnectStates(string[] from, string to)
        {
            foreach (string source in from)
            {
                Connect(source, to);
            }
        }

        /// <summary>
        /// Connects every state to every other, never to itself.
        /// </summary>
        public void InterConnectStates(string[] names)
        {
            foreach (string from in names)
            {
                foreach (string to in names)
                {
                    if (from != to)
                    {
                        Connect(from, to);
                    }
                }
            }
        }

        public bool CanSwitchTo(string name)
        {
            return edges.TryGetValue(currentState.name, out HashSet<string> targets) && targets.Contains(name);
        }

        /// <summary>
        /// Does nothing and returns false when no edge leads from the current state to name.
        /// </summary>
        public bool SwitchToState(string name)
        {
            if (!CanSwitchTo(name))
            {
                return false;
            }

            State oldState = currentState;
            currentState = states[name];
            signalBus.Emit("stateChange", new Dictionary<string, object>
            {
                { "old", oldState },
                { "new", currentState }
            });
            return true;
        }

        public bool isCurrentState(string name)
        {
            return currentState.name == name;
        }

        private void Connect(string from, string to)
        {
            GetOrCreate(from);
            GetOrCreate(to);
            if (!edges.TryGetValue(from, out HashSet<string> targets))
            {
                targets = new HashSet<string>();
                edges[from] = targets;
            }
            targets.Add(to);
        }

        private State GetOrCreate(string name)
        {
            if (!states.TryGetValue(name, out State state))
            {
                state = new State(name);
                states[name] = state;
            }
            return state;
        }
    }
}
