// Stand-in for Unity's UnityEngine (engine core): coroutine yield instructions. The frame loop
// (Engine.cs) resumes a coroutine by what it yielded.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    /// <summary>A running coroutine; yielding it waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal double resumeTime;
        internal bool done;

        internal Coroutine() { }
    }

    /// <summary>Resumes on the first frame at least this much scaled time later.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Resumes after the next FixedUpdate and physics step.</summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }
}
