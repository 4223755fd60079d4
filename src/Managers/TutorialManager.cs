using System.Collections.Generic;
using EmotionNS;
using UnityEngine;

namespace Managers
{
    public class TutorialManager : MonoBehaviour
    {
        /// <summary>
        /// True once the orb hint of that emotion has been shown. Orb reads the entry with the
        /// indexer, so every emotion an orb can carry has one from the start.
        /// </summary>
        public Dictionary<Emotion, bool> orbUse = new Dictionary<Emotion, bool>
        {
            { Emotion.JOY, false },
            { Emotion.ANGER, false },
            { Emotion.SAD, false },
            { Emotion.FEAR, false }
        };
    }
}
