/*
 * Names the five emotion states, with NEUTRAL as the zero default.
 */
namespace EmotionNS
{
    [System.Serializable]
    public enum Emotion
    {
        NEUTRAL = 0,
        JOY = 1,
        ANGER = 2,
        SAD = 3,
        FEAR = 4
    }
}
