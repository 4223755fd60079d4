/*
 * Base for level managers: broadcasts levelEmotion as a WorldEmotionChange signal at start and
 * again whenever it changes, and removes the camera's fade filter just after start.
 */
using System;
using System.Linq;
using UnityEngine;
using SignalBusNS;

public class LevelManager : MonoBehaviour
{
    public EmotionNS.Emotion levelEmotion = EmotionNS.Emotion.NEUTRAL;

    protected EmotionNS.Emotion oldLvlEmotion = EmotionNS.Emotion.NEUTRAL;

    // Start is called before the first frame update
    protected virtual void Start()
    {
        GameManager.SignalBus.Emit<EmotionNS.Emotion>(GameManager.Signals.WorldEmotionChange, levelEmotion);

        GameManager.Timer.SetTimeout(() =>
        {
            GameManager.Camera.CloseCameraFilter("fade");
        }, Time.fixedDeltaTime);
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        // oldLvlEmotion starts as NEUTRAL, so a non-neutral levelEmotion is sent in Start and once
        // more on the first frame.
        if (oldLvlEmotion != levelEmotion)
        {
            oldLvlEmotion = levelEmotion;
            GameManager.SignalBus.Emit<EmotionNS.Emotion>(GameManager.Signals.WorldEmotionChange, levelEmotion);
        }
    }

    public virtual void ChangeEmotion(EmotionNS.Emotion emotion) {
        levelEmotion = emotion;
    }

    public virtual void ChangeEmotion(int emoIndex) {
        // Indexes the values in Enum.GetValues order; an index outside them throws
        // ArgumentOutOfRangeException.
        var emo = System.Enum.GetValues(typeof(EmotionNS.Emotion)).Cast<EmotionNS.Emotion>().ToList()[emoIndex];
        levelEmotion = emo;
    }
}
