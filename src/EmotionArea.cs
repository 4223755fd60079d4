/*
 * Holds an Emotion value on a scene object, set in the Inspector.
 */
using EmotionNS;
using UnityEngine;

public class EmotionArea : MonoBehaviour
{
    public Emotion AreaEmotion;
}
