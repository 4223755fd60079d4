/*
 * Sets each brain enemy under this object to the opposite of the emotion the player earned in the
 * two earlier rooms. The first half of the children follows Room1 and the second half follows
 * Room2, each mapped through GetEmotionFromString. This is the same pairing BossLevelManager uses
 * for its orbs.
 */
using UnityEngine;

public class SetEmoOfBrainEnemies : MonoBehaviour
{
    private GameObject[] room1EmoEnemies;
    private GameObject[] room2EmoEnemies;

    // Start is called before the first frame update
    void Start()
    {
        string room1Emo = PlayerPrefs.GetString("Room1");
        Debug.Log("Room1: " + room1Emo);
        EmotionNS.Emotion room1TestEmo = GetEmotionFromString(room1Emo);
        string room2Emo = PlayerPrefs.GetString("Room2");
        Debug.Log("Room2: " + room2Emo);
         EmotionNS.Emotion room2TestEmo = GetEmotionFromString(room2Emo);
        
        // The integer halves assume an even child count: with 6 children, 0–2 get Room1 and 3–5
        // get Room2. With 5, both arrays hold 2, and the last child's index 2 throws
        // IndexOutOfRangeException. Every child needs a BrainyEnemyEntity.
        room1EmoEnemies = new GameObject[this.transform.childCount/2];
        room2EmoEnemies = new GameObject[this.transform.childCount/2];

        for(int i = 0; i < this.transform.childCount; i ++)
        {
            if(i < this.transform.childCount/2)
            {
                room1EmoEnemies[i] = this.transform.GetChild(i).gameObject;
            }
            else
            {
                room2EmoEnemies[i - this.transform.childCount/2] = this.transform.GetChild(i).gameObject;
            }
        }

        foreach(var emoEnemy in room1EmoEnemies)
        {
            emoEnemy.GetComponent<BrainyEnemyEntity>().CurrentEmotion = room1TestEmo;
        }

        foreach(var emoEnemy in room2EmoEnemies)
        {
            emoEnemy.GetComponent<BrainyEnemyEntity>().CurrentEmotion = room2TestEmo;
        }

    }

    /// <summary>
    /// JOY and ANGER swap, and FEAR and SAD swap; an empty or unknown outcome gives NEUTRAL.
    /// </summary>
    private EmotionNS.Emotion GetEmotionFromString(string emo)
    {
        switch (emo)
        {
            case "JOY":
                return EmotionNS.Emotion.ANGER;
            case "ANGER":
                return EmotionNS.Emotion.JOY;
            case "FEAR":
                return EmotionNS.Emotion.SAD;
            case "SAD":
                return EmotionNS.Emotion.FEAR;
            default:
                return EmotionNS.Emotion.NEUTRAL;
        }
    }

}
