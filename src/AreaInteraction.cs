/*
 * When a 2D trigger tagged "EmoTrigger" is entered, reads that object's EmotionArea emotion,
 * passes it to the BossLevelManager on the object named "LevelManager", then applies it to this
 * object's AngelBossEntity.
 */
using UnityEngine;

public class AreaInteraction:MonoBehaviour
 {
    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.CompareTag("EmoTrigger"))
        {
            var triggerObject = other.gameObject;
            var emoArea = triggerObject.GetComponent<EmotionArea>();
            GameObject.Find("LevelManager").GetComponent<BossLevelManager>().OnEmotionTrigger(triggerObject.GetComponent<EmotionArea>().AreaEmotion);
            this.GetComponent<AngelBossEntity>().SetEmotion(triggerObject.GetComponent<EmotionArea>().AreaEmotion);
            
        }
    }
}
