/*
 * Decides the second room's outcome: six teddies ends it SAD, and the eyeball enemy's death ends
 * it FEAR. Each ending broadcasts the emotion, stores it as PlayerPrefs Room2 for the boss level,
 * grants it to the player, clears the room, opens the door and shows its notification pop-up.
 * endingAchieved keeps only the first ending. Start first restores the Room1 emotion earned in the
 * classroom.
 */
using UnityEngine;
using SignalBusNS;
using Cinemachine;

public class GracieLevelManager : LevelManager
{
    public GameObject door;
    public GameObject Enemy;
    public GameObject Teddies;
    public GameObject Gracie;

    public GameObject SadNotification;
    public GameObject FearNotification;

    public PopUpInvoker popUpInvoker;

    public GameObject player;

    private bool endingAchieved;
    public int teddieCount = 0;

    public GameObject Enemies;
    

    protected override void Start() {
        if (PlayerPrefs.GetString("Room1") == "JOY")
        {
            player.GetComponent<EllieEntity>().EmotionModel.GainEmotion(EmotionNS.Emotion.JOY, 1f);
        } 
        else if (PlayerPrefs.GetString("Room1") == "ANGER")
        {
            player.GetComponent<EllieEntity>().EmotionModel.GainEmotion(EmotionNS.Emotion.ANGER, 1f);
        }
        // The door and both notifications start hidden; a notification is later passed to the
        // pop-up invoker.
        door.SetActive(false);
        FearNotification.SetActive(false);
        SadNotification.SetActive(false); 
        // Called last, after the room's own setup, to broadcast levelEmotion and schedule removal
        // of the fade filter.
        base.Start();
    }
    protected override void Update() {
        base.Update();

        if(teddieCount >= 6) {
            if(endingAchieved){
                return;
            }
            Debug.Log("All teddies played with");
            endingAchieved = true;
            
            //increase Sad
            GameManager.SignalBus.Emit<EmotionNS.Emotion>(GameManager.Signals.WorldEmotionChange, EmotionNS.Emotion.SAD);
            PlayerPrefs.SetString("Room2", "SAD");
            player.GetComponent<EllieEntity>().EmotionModel.GainEmotion(EmotionNS.Emotion.SAD, 1f);
         
            Enemies.SetActive(false);
            door.SetActive(true);

            popUpInvoker.OpenPopUpWithContent(SadNotification);
        }

        // Runs after the teddy check in the same frame; once either ending has fired, the guard
        // returns before a second ending can start.
        if(Enemy.GetComponent<EyeballEnemyEntity>().IsDead()) {
            if(endingAchieved){
                return;
            }
            endingAchieved = true;
            
            //increase Fear
            GameManager.SignalBus.Emit<EmotionNS.Emotion>(GameManager.Signals.WorldEmotionChange, EmotionNS.Emotion.FEAR);
            PlayerPrefs.SetString("Room2", "FEAR");
            player.GetComponent<EllieEntity>().EmotionModel.GainEmotion(EmotionNS.Emotion.FEAR, 1f);
            Enemy.GetComponent<DialogueTrigger>().TriggerDialogue();
            Teddies.SetActive(false);
            Gracie.SetActive(false);
            Enemies.SetActive(false);
            door.SetActive(true);

            popUpInvoker.OpenPopUpWithContent(FearNotification);
        }
        
    }

    public void DeletePlayerPrefs(){
        PlayerPrefs.DeleteAll();
    }

}
