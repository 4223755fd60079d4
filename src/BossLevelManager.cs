/*
 * Runs the boss arena. On start it restores the emotions earned in the two earlier rooms from the
 * Room1 and Room2 PlayerPrefs strings, hides the exit door, broadcasts the level emotion and lifts
 * the fade filter. Each frame it reads the boss's HP to move through three stages. Each stage
 * switches on one enemy group and one kind of pickup, and the boss gains 5 ATK when the stage
 * starts. Stage groups are only ever switched on here, so groups from earlier stages stay active
 * until isBossDead turns every group off and shows the door.
 */
using UnityEngine;
using SignalBusNS;
using Managers;
using yaSingleton;

public class BossLevelManager : LevelManager
{


    /// <summary>
    /// Not set anywhere in this class; while true, Update skips the stage logic and switches the
    /// enemy groups off again every frame.
    /// </summary>
    public bool isBossDead = false;
    public GameObject player;

    public GameObject billEnemies;
    public GameObject eyeballEnemies;
    public GameObject brainEnemies;

    public GameObject boss;
    public GameObject door;

    public GameObject JoyOrbs;
    public GameObject SadOrbs;
    public GameObject FearOrbs;
    public GameObject AngerOrbs;
    public GameObject HPPacks;
    public GameObject SPPacks;



    // Start is called before the first frame update
    protected override void Start()
    {
        // These values are written by ClassroomLevelManager and GracieLevelManager; any other
        // string, including the empty string an unset key returns, grants nothing.
        if (PlayerPrefs.GetString("Room1") == "JOY")
        {
            player.GetComponent<EllieEntity>().EmotionModel.GainEmotion(EmotionNS.Emotion.JOY, 1f);
        } 
        else if (PlayerPrefs.GetString("Room1") == "ANGER")
        {
            player.GetComponent<EllieEntity>().EmotionModel.GainEmotion(EmotionNS.Emotion.ANGER, 1f);
        }

        if (PlayerPrefs.GetString("Room2") == "FEAR")
        {
            player.GetComponent<EllieEntity>().EmotionModel.GainEmotion(EmotionNS.Emotion.FEAR, 1f);
        }
        else if (PlayerPrefs.GetString("Room2") == "SAD")
        {
            player.GetComponent<EllieEntity>().EmotionModel.GainEmotion(EmotionNS.Emotion.SAD, 1f);
        }
        
        door.SetActive(false);

        // Repeats what LevelManager.Start does, since this override does not call base.Start.
        GameManager.SignalBus.Emit<EmotionNS.Emotion>(GameManager.Signals.WorldEmotionChange, levelEmotion);

        GameManager.Timer.SetTimeout(() =>
        {
            GameManager.Camera.CloseCameraFilter("fade");
        }, Time.fixedDeltaTime);


    }

    // Update is called once per frame
    protected override void Update()
    {
        if(isBossDead)
        {
            billEnemies.SetActive(false);
            eyeballEnemies.SetActive(false);
            brainEnemies.SetActive(false);
            door.SetActive(true);
        } else {
            if (oldLvlEmotion != levelEmotion)
            {
                oldLvlEmotion = levelEmotion;
                GameManager.SignalBus.Emit<EmotionNS.Emotion>(GameManager.Signals.WorldEmotionChange, levelEmotion);
            }
    
            // Stage thresholds use HP divided by 50: HP 40 gives 0.8 (no stage), 30 gives 0.6
            // (brain), 20 gives 0.4 (bill) and 10 gives 0.2 (eyeball). A drop from above 37.5
            // straight to 12 lands in the eyeball stage at once, so only one boost is applied.
            var percentage = boss.GetComponent<AngelBossEntity>().Stats.HP / 50f;
    
            // These branches run every frame while in range; IncreaseAttack adds 5 ATK only on the
            // frame that a stage's group first shows.
            if (percentage <= 0.25)
            {
                if (!eyeballEnemies.activeSelf) IncreaseAttack();
                SpawnEnemies("eyeball");
                spawnOrbs("health");
            }
            else if (percentage <= 0.5)
            {
                if (!billEnemies.activeSelf) IncreaseAttack();
                SpawnEnemies("bill");
                spawnOrbs("emotion");
            }
            else if (percentage <= 0.75)
            {
                if (!brainEnemies.activeSelf) IncreaseAttack();
                SpawnEnemies("brain");
                spawnOrbs("stamina");
            }
        }

       
    }

    #region Emotions

    public virtual void OnEmotionTrigger(EmotionNS.Emotion emotion)
    {
        GameManager.SignalBus.Emit<EmotionNS.Emotion>(GameManager.Signals.WorldEmotionChange, emotion);
    }

    private void SpawnEnemies(string enemyType)
    {
        switch (enemyType)
        {
            case "bill":
                billEnemies.SetActive(true);
                break;
            case "eyeball":
                eyeballEnemies.SetActive(true);
                break;
            case "brain":
                brainEnemies.SetActive(true);
                break;
        }
    }

    public void IncreaseAttack()
    {
        // Each call reads ATK from the boss's stats and writes it back, so boosts stack: three
        // stage entries add 15 in total.
        boss.GetComponent<AngelBossEntity>().Stats.ATK = boss.GetComponent<AngelBossEntity>().Stats.ATK + 5f;
    }

    /// <summary>
    /// Type strings other than the three cases fall through the switch and activate nothing.
    /// </summary>
    public void spawnOrbs(string type)
    {
        switch (type)
        {
            case "health":
                HPPacks.SetActive(true);
                break;
            case "emotion":
                ShowOppositeEmotionOrbs();
                break;
            case "stamina":
                SPPacks.SetActive(true);
                break;
        }
    }

    private void ShowOppositeEmotionOrbs()
    {
        // Each room's outcome shows the orbs of its opposite emotion: JOY shows anger orbs, ANGER
        // joy orbs, FEAR sad orbs and SAD fear orbs; an empty or other value shows none for that
        // room.
        var room1Outcome = PlayerPrefs.GetString("Room1");
        var room2Outcome = PlayerPrefs.GetString("Room2");
        if (room1Outcome == "JOY")
        {
            AngerOrbs.SetActive(true);
        }
        else if (room1Outcome == "ANGER")
        {
            JoyOrbs.SetActive(true);
        }

        if (room2Outcome == "FEAR")
        {
            SadOrbs.SetActive(true);
        }
        else if (room2Outcome == "SAD")
        {
            FearOrbs.SetActive(true);
        }

    }
    #endregion
}
