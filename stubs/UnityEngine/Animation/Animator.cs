// Stand-in for Unity's Animation module (Animator, AnimationClip, AnimationEvent, AnimatorStateInfo):
// plays clips the host gives as data (length, loop, events, child on/off keys); nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A clip as data: the Animator state of the same name plays it.</summary>
    public class AnimationClip : Object
    {
        public float length = 1f;
        public bool isLooping;
        public List<AnimationEvent> events = new List<AnimationEvent>();
        public List<AnimationActiveKey> activeKeys = new List<AnimationActiveKey>();

        public AnimationClip(string name, float length, bool loop)
        {
            this.name = name;
            this.length = length;
            isLooping = loop;
        }
    }

    /// <summary>At time (seconds into the clip) functionName is sent to the Animator's object with SendMessage.</summary>
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    /// <summary>
    /// Stand-in for a clip's "Is Active" curve key: at time the child at path (relative to the
    /// Animator's transform, "a/b") is switched on or off.
    /// </summary>
    public class AnimationActiveKey
    {
        public float time;
        public string path;
        public bool active;
    }

    public struct AnimatorStateInfo
    {
        readonly string name;

        internal AnimatorStateInfo(string name, float normalizedTime)
        {
            this.name = name;
            this.normalizedTime = normalizedTime;
        }

        public bool IsName(string name) => this.name != null && this.name == name;

        /// <summary>Time over clip length: past 1 for a finished clip; for a looping clip the integer part counts loops.</summary>
        public float normalizedTime { get; }
    }

    /// <summary>
    /// One layer of states, each playing the clip of its name (a state with no clip plays a blank
    /// 1 s clip). The first clip added is the entry state, which starts again whenever the Animator
    /// is enabled. Time advances in Update by Time.deltaTime * speed.
    /// </summary>
    public class Animator : Behaviour
    {
        Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        AnimationClip entry;
        string state;          // current state, null before any
        AnimationClip clip;    // its clip, null for the blank one
        float time;            // seconds since the state started, not wrapped at loops
        int starts;            // counts state starts, so an event that switches state ends the old clip's events

        public float speed { get; set; } = 1f;
        public int layerCount => 1;

        /// <summary>Host: the state named clip.name plays this clip.</summary>
        public void AddClip(AnimationClip clip)
        {
            clips[clip.name] = clip;
            if (entry != null) return;
            entry = clip;
            if (state == null) Begin(clip.name);
        }

        /// <summary>Starts stateName from its beginning, unless it is already the current state (as Unity: no restart).</summary>
        public void Play(string stateName)
        {
            if (stateName != state) Begin(stateName);
        }

        /// <summary>Parameters are stored only: there are no transitions.</summary>
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo(state, time / Length);

        float Length => clip != null && clip.length > 0f ? clip.length : 1f;

        void Begin(string stateName)
        {
            state = stateName;
            clip = clips.TryGetValue(stateName, out AnimationClip c) ? c : null;
            time = 0f;
            starts++;
        }

        void OnEnable()
        {
            if (entry != null) Begin(entry.name);
        }

        void Update()
        {
            float dt = Time.deltaTime * speed;
            if (state == null || dt <= 0f) return;
            float from = time;
            time += dt;
            if (clip == null) return;

            // Everything whose time lies in [from, time), each loop of a looping clip counted again.
            AnimationClip playing = clip;
            float len = Length;
            int lastLoop = playing.isLooping ? (int)Math.Floor(time / len) : 0;
            var due = new List<(float at, object what)>();
            for (int k = playing.isLooping ? (int)Math.Floor(from / len) : 0; k <= lastLoop; k++)
            {
                foreach (AnimationEvent e in playing.events)
                    if (from <= k * len + e.time && k * len + e.time < time) due.Add((k * len + e.time, e));
                foreach (AnimationActiveKey a in playing.activeKeys)
                    if (from <= k * len + a.time && k * len + a.time < time) due.Add((k * len + a.time, a));
            }

            int run = starts;
            foreach ((float at, object what) in due.OrderBy(d => d.at))
            {
                if (starts != run || !isActiveAndEnabled) break;
                if (what is AnimationEvent e)
                    gameObject.SendMessage(e.functionName);
                else if (what is AnimationActiveKey a && transform.Find(a.path) is Transform child && child != null)
                    child.gameObject.SetActive(a.active);
            }
        }
    }
}
