/*
 * Serializable record of one dialogue: speaker name, cutscene flag and the sentence lines; the
 * constructor leaves cutscene false.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dialogue_Scripts
{
    [System.Serializable]
    public class Dialogue
    {
        public string name;
        public bool cutscene;

        [TextArea(1, 100)]
        public string[] sentences;

        public Dialogue(string name, string[] sentences)
        {
            this.name = name;
            this.sentences = sentences;
        }

    }
}
