/*
 * Decides the first room's outcome. Reading all letters (letterCount of at least 6 with
 * allLettersRead set) ends it with JOY, and defeating jose ends it with ANGER. Either ending
 * broadcasts the emotion, stores it as PlayerPrefs Room1 for later levels, grants it to the
 * player, shows a pop-up, clears the room and opens the door. endingAchieved makes the first
 * ending final. OnBossEnterTrigger cross-fades the camera's music to the boss clip.
 */
using UnityEngine;
using SignalBusNS;
using yaSingleton;
using Managers;

public class ClassroomLevelManager : LevelManager
{
    public int letterCount = 0;
    public bool allLettersRead;

    public GameObject jose;
    public GameObject player;
    public GameObject door;
    public GameObject letters;
    public GameObject enemies;
    public GameObject JoyNotification;
    public GameObject AngerNotification;

    public PopUpInvoker popUpInvoker;

    public AudioClip bossMusic;

    private bool endingAchieved;
    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        door.SetActive(false);
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        // Both conditions must hold; letterCount is not changed in this class, and allLettersRead
        // is only re-set here after the check.
        if(letterCount >= 6 && allLettersRead) {
            if(endingAchieved){
                return;
            }
            endingAchieved = true;
            
            //increase joy
            GameManager.SignalBus.Emit<EmotionNS.Emotion>(GameManager.Signals.WorldEmotionChange, EmotionNS.Emotion.JOY);
            PlayerPrefs.SetString("Room1", "JOY");
            player.GetComponent<EllieEntity>().EmotionModel.GainEmotion(EmotionNS.Emotion.JOY, 1f);
            popUpInvoker.OpenPopUpWithContent(JoyNotification);
            allLettersRead = true;

            enemies.SetActive(false);
            jose.SetActive(false);

            door.SetActive(true);
        }

        // This check also runs on the frame the letter ending fires, but endingAchieved is already
        // true by then, so it returns without a second ending.
        if(jose.GetComponent<JoseBossEntity>().IsDead()) {
            if(endingAchieved){
                return;
            }
            endingAchieved = true;
            
            //increase Anger
            GameManager.SignalBus.Emit<EmotionNS.Emotion>(GameManager.Signals.WorldEmotionChange, EmotionNS.Emotion.ANGER);
            PlayerPrefs.SetString("Room1", "ANGER");
            player.GetComponent<EllieEntity>().EmotionModel.GainEmotion(EmotionNS.Emotion.ANGER, 1f);
            popUpInvoker.OpenPopUpWithContent(AngerNotification);
            jose.GetComponent<DialogueTrigger>().TriggerDialogue();
            letters.SetActive(false);
            enemies.SetActive(false);
            door.SetActive(true);

        }
    }


    public virtual void OnBossEnterTrigger() {
        var cameraSource = GameManager.Camera.cameraObject.GetComponentInChildren<AudioSource>();
        // The volume is captured before the fade so the fade-in can return to it. The outer 2
        // second timeout scales the volume by 1 - t. Its callback starts bossMusic at volume 0,
        // then a 0.5 second timeout scales it up by t and finally restores the captured level.
        var volume = cameraSource.volume;
        GameManager.Timer.SetTimeout(() => {
            cameraSource.Stop();

            cameraSource.volume = 0;
            cameraSource.loop = true;
            cameraSource.clip = bossMusic;
            cameraSource.Play();

            GameManager.Timer.SetTimeout(() => {

                cameraSource.volume = volume;
                cameraSource.loop = true;
                
            }, (t) => {
                cameraSource.volume = volume * t;
            }, 0.5f);

        }, (t) => {
            cameraSource.volume = volume * (1f - t);
        }, 2f);
    }

    /// <summary>
    /// Clears every PlayerPrefs key, including the Room1 and Room2 outcomes.
    /// </summary>
    public void DeletePlayerPrefs(){
        PlayerPrefs.DeleteAll();
    }
}
