/*
 * Drives each level feature through objects assembled as a scene would hold them, using the engine
 * host's simulated frames and input. Most tests call Start with a scene name and a builder that
 * adds the feature's objects, plus extra scenes where a load is expected. They then move Ellie
 * with Step or PressE and advance time with Seconds, Until or RunFrames. Finally they assert on
 * the scene name, the shown dialogue line, PlayerPrefs, Ellie's state and which objects are
 * active.
 */
using System.Collections.Generic;
using System.Linq;
using Dialogue_Scripts;
using EmotionNS;
using EntitiesNS;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using static LevelBuilder;

/// <summary>One test per level feature, through the game's classes as a scene joins them.</summary>
public class LevelTests
{
    [Fact]
    public void Door_E_FillsTheLoadingBarAndLoadsTheNextSceneOnce()
    {
        EngineHost.Reset();
        SceneBuilder.Start();
        int built = 0;
        // This registration only counts builds, so built is the number of times DrOffice was
        // loaded.
        UnityEngine.SceneManagement.SceneManager.Register("DrOffice", () => built++);
        var bar = SceneBuilder.Loader.toShow.GetComponentInChildren<Slider>(true);
        PressE(0, 4.4f);
        Assert.True(SceneBuilder.Door.animator.GetCurrentAnimatorStateInfo(0).IsName("doorOpen"));
        Key(KeyCode.E); // a second press within the door's 1 s wait
        // Once the door's wait has passed the loader screen is up. Its bar is then sampled every
        // step until the scene changes.
        Seconds(1.1f);
        Assert.True(SceneBuilder.Loader.toShow.activeSelf);
        var values = new List<float>();
        Until(() => { values.Add(bar.value); return Scene == "DrOffice"; });
        Assert.True(values.Last() >= 0.9f && values.Distinct().Count() > 5); // filled in steps
        // Three more seconds must not build DrOffice again, so the second E press did not start a
        // second load.
        var clock = System.Diagnostics.Stopwatch.StartNew();
        Until(() => clock.Elapsed.TotalSeconds > 3);
        Assert.Equal(1, built);
    }

    [Fact]
    public void F7Skip_AndTheMainMenuButton_ChangeScenes()
    {
        EngineHost.Reset();
        SceneBuilder.Start();
        // F7 loads AvaPart1 at once, before any frame is run.
        Key(KeyCode.F7);
        Assert.Equal("AvaPart1", Scene);

        UnityEngine.SceneManagement.SceneManager.LoadScene("Tutorial");
        EngineHost.RunFrames(2);
        // Escape pauses first, so the menu button is used from the pause screen. Changing scene
        // must hide that screen and set timeScale back to 1.
        Key(KeyCode.Escape);
        var pauseScreen = GameObject.FindGameObjectWithTag("PauseGame");
        Object.FindObjectOfType<ChangeSceneScript>().ChangeScene("Menu");
        Assert.False(pauseScreen.activeSelf);
        Until(() => Scene == "Menu");
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void RoomStart_EmitsTheWorldEmotion_ClosesTheFade_AndFollowsChangeEmotion()
    {
        EngineHost.Reset();
        SceneBuilder.Register();
        EngineHost.Start("Tutorial"); // built and awake; the Starts come with the first frame
        GameManager.Camera.AddCameraFilter("fade"); // as Ellie's death leaves it
        var fade = GameManager.Camera.currentFilters.Single(f => f.name == "fade").filterPrefab;
        var world = new List<Emotion>();
        // The listener is added after the host starts but before the first frame. The single
        // NEUTRAL it receives therefore comes from the room's Start.
        GameManager.SignalBus.On<Emotion>(GameManager.Signals.WorldEmotionChange, world.Add);
        // One second of frames also deactivates the fade left on the camera.
        Seconds(1);
        Assert.Equal(new[] { Emotion.NEUTRAL }, world);
        Assert.False(fade.activeSelf);

        // ChangeEmotion takes an int as well as an Emotion; the emitted list shows 3 arriving as
        // SAD.
        SceneBuilder.Level.ChangeEmotion(3);
        EngineHost.RunFrame();
        SceneBuilder.Level.ChangeEmotion(Emotion.JOY);
        EngineHost.RunFrame();
        Assert.Equal(new[] { Emotion.NEUTRAL, Emotion.SAD, Emotion.JOY }, world);
    }

    [Fact]
    public void Classroom_SixDesksRead_GiveTheJoyEnding_AndTheBossAreaSwapsTheMusic()
    {
        ClassroomLevelManager level = null;
        Start("AvaPart1", () =>
        {
            level = Classroom();
            // Desks sit at x = -8, -5, -2, 1, 4, 7 on y = -4 (3 * i - 8). The loop reads the first
            // five and the later press at x = 7 reads the sixth.
            for (int i = 0; i < 6; i++) Item<Desk>("Desk" + i, 3 * i - 8, -4, "A note.");
            // Entering the area at (0, -8) calls the level's boss trigger through a UnityEvent.
            Touchable<InvokerTouchableObject>("BossArea", 0, -8).unityEvent = Event(_ => level.OnBossEnterTrigger());
        });
        Assert.False(level.door.activeSelf);
        // Five reads show notes only. The sixth shows Ava's line, stores JOY as Room1, fills JOY,
        // shows the joy pop-up, activates the door and hides jose and the enemies.
        for (int i = 0; i < 5; i++) PressE(3 * i - 8, -4);
        Assert.Equal("Desk4: A note.", Shown);
        PressE(7, -4);
        Assert.Equal("Ava, The Wisp: There's a letter stuck in the drawer of the desk.", Shown);
        Assert.Equal("JOY", PlayerPrefs.GetString("Room1"));
        Assert.Equal(1f, Ellie.EmotionModel.emotionfill.JOY);
        Assert.Equal("JoyNotification(Clone)", level.popUpInvoker.content.name);
        Assert.True(level.door.activeSelf && !level.jose.activeSelf && !level.enemies.activeSelf);

        // The camera's AudioSource plays the room music. 2.1 s into the boss area the clip is
        // bossMusic and still below 0.8 volume; half a second later it is at 0.8.
        var music = SceneBuilder.Camera.cameraObject.GetComponent<AudioSource>();
        Step(0, -8);
        Seconds(2.1f);
        Assert.Equal(level.bossMusic, music.clip);
        Assert.True(music.isPlaying && music.volume < 0.8f);
        Seconds(0.5f);
        Assert.Equal(0.8f, music.volume);
    }

    [Fact]
    public void Gracie_SixTeddiesPlayed_GiveTheSadEnding()
    {
        GracieLevelManager level = null;
        Start("Gracie", () =>
        {
            level = Gracie();
            for (int i = 0; i < 6; i++) Item<Teddy>("Teddy" + i, 3 * i - 8, -4, "A teddy.");
        });
        Assert.False(level.door.activeSelf);
        // Teddies sit at x = -8 to 7 in steps of 3. The sixth press shows Ellie's line about the
        // photo album.
        for (int i = 0; i < 6; i++) PressE(3 * i - 8, -4);
        Assert.Equal("Ellie: There's a photo album tucked below these teddies.", Shown);
        // The sad ending shows up only after this frame, so Room2 is read after it.
        EngineHost.RunFrame();
        Assert.Equal("SAD", PlayerPrefs.GetString("Room2"));
        Assert.Equal(1f, Ellie.EmotionModel.emotionfill.SAD);
        Assert.Equal("SadNotification(Clone)", level.popUpInvoker.content.name);
        Assert.True(level.door.activeSelf && !level.Enemies.activeSelf);
    }

    [Fact]
    public void Park_AfterBothTalks_WalkingIntoTheExit_LeadsToCredits_ThenMenu()
    {
        ParkLevelManager park = null;
        Start("Park", () =>
        {
            // The exit is a trigger collider 8 units up, with Ava and Gracie as NPCs at x = -4 and
            // 4.
            park = SceneBuilder.Obj("ParkExit", null, 0, 8).AddComponent<ParkLevelManager>();
            park.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
            park.ava = Item<NPCDialogue>("Ava", -4, 0, "Thank you, Ellie.").gameObject;
            park.gracie = Item<NPCDialogue>("Gracie", 4, 0, "See you soon.").gameObject;
        }, ("Credits", () =>
        {
            // Credits gets its own game manager, loader and CreditsManager, as a loaded scene
            // would.
            SceneBuilder.BeginScene();
            SceneBuilder.BuildGameManager();
            SceneBuilder.BuildLoader();
            SceneBuilder.Obj("Credits").AddComponent<CreditsManager>();
            SceneBuilder.EndScene();
        }));
        // Walking into the exit before any talk leaves the player in Park after 2 s.
        Step(0, 8);
        Seconds(2);
        Assert.Equal("Park", Scene);
        PressE(-4, 0);
        Assert.Equal("Ava: Thank you, Ellie.", Shown);
        PressE(4, 0);
        // After both talks the same step leads to Credits, which stays for at least 45 s before
        // Menu loads.
        Step(0, 8);
        Until(() => Scene == "Credits");
        Seconds(45);
        Assert.Equal("Credits", Scene);
        Until(() => Scene == "Menu");
    }

    [Fact]
    public void Checkpoint_PutsThePlayerBack_AndTheTutorialWallRises()
    {
        GameObject wall = null;
        Start("Tutorial", () =>
        {
            // HasDied and a saved x, y, set before the scene starts, put Ellie at (4, -2) on load,
            // as the first assertion checks.
            PlayerPrefs.SetString("HasDied", "true");
            PlayerPrefs.SetFloat("xPosition", 4);
            PlayerPrefs.SetFloat("yPosition", -2);
            Ellie.name = "Player";
            SceneBuilder.Obj("Checkpoint").AddComponent<CheckpointManager>();
            // The trigger at x = 8 activates the wall, which stays inactive until Ellie steps
            // there.
            var trigger = SceneBuilder.Obj("WallTrigger", null, 8, 0).AddComponent<TutorialWallTrigger>();
            trigger.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
            trigger.wall = wall = SceneBuilder.Obj("Wall", SceneBuilder.Obj("Walls"), 9, 0);
            wall.SetActive(false);
        }, ("DrOffice", Room(() =>
        {
            Ellie.name = "Player";
            SceneBuilder.Obj("Checkpoint").AddComponent<CheckpointManager>();
        })));
        Assert.Equal(new Vector3(4, -2, 0), Ellie.transform.position);
        Assert.False(wall.activeSelf);
        Step(8, 0);
        Assert.True(wall.activeSelf);
        UnityEngine.SceneManagement.SceneManager.LoadScene("DrOffice"); // a later load, no death since
        EngineHost.RunFrames(2);
        // With no death since, the DrOffice checkpoint leaves Ellie at the origin, so the saved
        // position is not applied again.
        Assert.Equal(Vector3.zero, Ellie.transform.position);
    }

    [Fact]
    public void SignDialogue_WalkIn_Enter_AutoAdvance_Skip()
    {
        EngineHost.Reset();
        SceneBuilder.Start();
        // Stepping onto the sign at (-3, 3) starts its dialogue. Enter moves to the second line,
        // and waiting dialogueWaitTime after the last line closes the box.
        Step(-3, 3);
        Assert.Equal("Dr Copeael: Welcome, Ellie. Walk with the arrows, attack with the button.", Shown);
        SceneBuilder.Send("Enter", 1f);
        Assert.Equal("Dr Copeael: Emotion orbs fill your gauge; a full gauge lets you change emotion.", Shown);
        Seconds(SceneBuilder.DialogueBox.dialogueWaitTime);
        Assert.Null(Shown);

        // Skip ends a dialogue started straight from the sign at once, without stepping through
        // its lines.
        SceneBuilder.Sign.TriggerDialogue();
        SceneBuilder.Send("Skip", 1f);
        Assert.Null(Shown);
    }

    [Fact]
    public void CutsceneDialogue_InteractWithDoor_AndNPCDialogue()
    {
        DialogueTrigger doorTalk = null;
        Start("DrOffice", () =>
        {
            var door = SceneBuilder.Obj("DoorTalk", null, 6, 0);
            door.AddComponent<BoxCollider2D>().isTrigger = true;
            (doorTalk = door.AddComponent<DialogueTrigger>()).dialogue = new Dialogue("Ellie", new[] { "Locked." });
            // The door has a trigger collider, a one-line DialogueTrigger and InteractWithDoor.
            // Walking onto it shows the line and sets isTriggered.
            door.AddComponent<InteractWithDoor>();
            Item<NPCDialogue>("Copeael", -6, 0, "Sit down, Ellie.");
        });
        var signals = new List<string>();
        // Enter and exit are recorded in the order the bus signals them.
        GameManager.SignalBus.On("enterCutScene", () => signals.Add("enter"));
        GameManager.SignalBus.On("exitCutScene", () => signals.Add("exit"));
        var scene = new Dialogue("Dr Copeael", new[] { "Ellie..." }) { cutscene = true };
        // A cutscene dialogue puts the play state into cutscene and Ellie into ACT until its last
        // line is advanced.
        SceneBuilder.DialogueBox.StartDialogue(scene, "Copeael");
        Assert.True(GameManager.PlayState.isCutscene);
        Assert.Equal("ACT", Ellie.actionState.CurrentState.name);
        SceneBuilder.Send("Enter", 1f);
        Assert.False(GameManager.PlayState.isCutscene);
        Assert.Equal(new[] { "enter", "exit" }, signals);
        SceneBuilder.DialogueBox.StartDialogue(new Dialogue("Dr Copeael", new[] { "Ellie...", "Sit." }) { cutscene = true }, "Copeael");
        // Skipping a two-line cutscene and then waiting three wait times adds exactly one more
        // enter and exit pair.
        SceneBuilder.Send("Skip", 1f);
        Seconds(3 * SceneBuilder.DialogueBox.dialogueWaitTime);
        Assert.Equal(new[] { "enter", "exit", "enter", "exit" }, signals);

        Step(6, 0);
        Assert.Equal("Ellie: Locked.", Shown);
        Assert.True(doorTalk.isTriggered);
        PressE(-6, 0);
        Assert.Equal("Copeael: Sit down, Ellie.", Shown);

        var loader = SceneBuilder.Loader;
        // After Finish the loader appears at about 5 s: still hidden at 4.9 s, shown by 5.1 s.
        doorTalk.Finish();
        Seconds(4.9f);
        Assert.False(loader.toShow.activeSelf);
        Seconds(0.2f);
        Assert.True(loader.toShow.activeSelf);
        Until(() => !loader); // DrOffice loaded again
    }

    [Fact]
    public void TutorialPickups_E_HealsAddsSPGivesEmotion_HintOncePerEmotion()
    {
        EngineHost.Reset();
        SceneBuilder.Start();
        var ellie = SceneBuilder.Ellie;
        // HP starts at 50 so the heal shows: one press brings it to 75.
        ellie.Stats.HP = 50;
        var prompt = SceneBuilder.HPPack.transform.Find("pickup/canvas").gameObject;
        // The prompt is active while Ellie is at the HP pack at (3, -3) and inactive once she
        // moves on to (6, -3).
        Step(3, -3);
        Assert.True(prompt.activeSelf);
        Step(6, -3); // straight on into the SP pack's reach
        Assert.False(prompt.activeSelf);
        Step(3, -3);
        // E heals 25 and shows the hint; a second later the pack object is destroyed.
        Key(KeyCode.E);
        Assert.Equal(75f, ellie.Stats.HP);
        Assert.Equal("Dr Copeael: A health pack heals you.", Shown);
        Seconds(1);
        Assert.False(SceneBuilder.HPPack);

        // The SP pack at (6, -3) brings SP to 125. The orb at (9, -3) fills JOY to 1, shows the
        // JOY hint and sets orbUse[JOY].
        PressE(6, -3);
        Assert.Equal(125f, ellie.Stats.SP);
        PressE(9, -3);
        Assert.Equal(1f, ellie.EmotionModel.emotionfill.JOY);
        Assert.Equal("Dr Copeael: You picked up a joy orb. Press 1 to use it.", Shown);
        Assert.True(Object.FindObjectOfType<TutorialManager>().orbUse[Emotion.JOY]);

        // With the hint skipped, a second JOY orb shows no dialogue, so each emotion's hint comes
        // once.
        SceneBuilder.DialogueBox.SkipDialogue();
        SceneBuilder.BuildOrb("EmotionOrb", new Vector3(9, 0, 0), Emotion.JOY).gameObject.SetActive(true);
        PressE(9, 0);
        Assert.Null(Shown);
    }

    [Fact]
    public void Books_ShowTheirLetters_TheLastOpensTheDoor_LetterReads()
    {
        BooksInScene shelf = null;
        Door door = null;
        Start("DrOffice", () =>
        {
            shelf = SceneBuilder.Obj("Books").AddComponent<BooksInScene>();
            shelf.books = new List<GameObject>();
            shelf.letters = new List<GameObject>();
            var paper = SceneBuilder.Obj("Letters");
            // Book i pairs with letter i in the shelf's lists. The letters start inactive under
            // one parent, 6 units up.
            for (int i = 0; i < 2; i++)
            {
                var book = Item<Book>("Book" + i, 4 * i - 6, 0, "An old book.").gameObject;
                book.AddComponent<Animator>();
                book.AddComponent<SpriteRenderer>();
                book.AddComponent<ActivateDoor>();
                book.AddComponent<BookInteraction>().books = shelf;
                shelf.books.Add(book);
                shelf.letters.Add(SceneBuilder.Obj("Letter" + i, paper, 0, 6));
            }
            door = SceneBuilder.BuildDoor(new Vector3(0, 8, 0));
            Item<Letter>("Letter", 6, 0, "Dear Ellie,");
            SceneBuilder.Obj("LetterCounter").AddComponent<LetterCounter>();
        });
        door.gameObject.SetActive(false); // hidden until the last book is read
        var letters = shelf.letters.ToArray();
        var lastBook = shelf.books[1];
        Assert.False(letters[0].activeSelf);
        PressE(-6, 0);
        Assert.Equal("Book0: An old book.", Shown);
        Assert.True(letters[0].activeSelf && !letters[1].activeSelf);
        // Reading the last book shows its letter, hides that book, empties shelf.books and
        // activates the door its ActivateDoor points to.
        PressE(-2, 0);
        Assert.True(letters[1].activeSelf && !lastBook.activeSelf);
        Assert.Empty(shelf.books);
        Assert.Equal(door.gameObject, lastBook.GetComponent<ActivateDoor>().door);
        Assert.True(door.gameObject.activeSelf);

        var letter = Object.FindObjectOfType<Letter>();
        // Reading the lone letter shows its text, sets Interacted and leaves its canvas inactive.
        PressE(6, 0);
        Assert.Equal("Letter: Dear Ellie,", Shown);
        Assert.True(letter.Interacted);
        Assert.False(letter.canvas.activeSelf);
    }

    [Fact]
    public void Counters_ShowTheTeddyAndLetterCounts()
    {
        TextMeshProUGUI teddies = null, letters = null;
        Start("Gracie", () =>
        {
            // Both level managers are built so each counter UI has a manager to read. The counters
            // used below are found in the scene, not created here.
            var gracie = Gracie();
            var classroom = Classroom();
            var ui = SceneBuilder.Obj("TeddyCounterUI").AddComponent<CounterUI>();
            ui.levelManager = gracie;
            teddies = SceneBuilder.Obj("count", ui.gameObject).AddComponent<TextMeshProUGUI>();
            var uiAva = SceneBuilder.Obj("LetterCounterUI").AddComponent<CounterUIAva>();
            uiAva.levelManager = classroom;
            letters = SceneBuilder.Obj("count", uiAva.gameObject).AddComponent<TextMeshProUGUI>();
        });
        // The text reads 0 at start. Two teddies, one letter and one frame later it reads 2 and 1,
        // so the UIs refresh per frame.
        Assert.Equal("0", teddies.text);
        Object.FindObjectOfType<TeddieCounter>().AddTeddie();
        Object.FindObjectOfType<TeddieCounter>().AddTeddie();
        Object.FindObjectOfType<LetterCounter>().AddLetter();
        EngineHost.RunFrame();
        Assert.Equal("2", teddies.text);
        Assert.Equal("1", letters.text);
    }

    [Fact]
    public void MainMenu_PanelsBackUnderlineHoverSoundAndQuit()
    {
        MenuManager menu = null;
        GameObject play = null;
        Start("Menu", () =>
        {
            menu = SceneBuilder.Obj("Menu").AddComponent<MenuManager>();
            menu.buttons = SceneBuilder.Obj("Buttons", menu.gameObject);
            menu.settings = SceneBuilder.Obj("Settings", menu.gameObject);
            menu.levels = SceneBuilder.Obj("Levels", menu.gameObject);
            menu.settings.SetActive(false);
            menu.levels.SetActive(false);
            menu.hoverClip = SceneBuilder.Sound("scribble");
            play = SceneBuilder.Obj("Play", menu.buttons);
            SceneBuilder.Obj("text", play);
            SceneBuilder.Obj("underline", play).SetActive(false);
        });
        // Settings and Levels each replace the buttons panel, and GoBack returns to the buttons
        // from either one.
        menu.OpenSettings();
        Assert.True(menu.settings.activeSelf && !menu.buttons.activeSelf);
        menu.GoBack();
        menu.OpenLevels();
        Assert.True(menu.levels.activeSelf && !menu.settings.activeSelf && !menu.buttons.activeSelf);
        menu.GoBack();
        Assert.True(menu.buttons.activeSelf && !menu.levels.activeSelf);

        // Hover activates the button's second child, the underline, and plays hoverClip on the
        // object named "Audio scribble".
        menu.UnderlineChildText(play);
        Assert.True(play.transform.GetChild(1).gameObject.activeSelf);
        Assert.True(GameObject.Find("Audio scribble").GetComponent<AudioSource>().isPlaying);
        menu.RemoveUnderlineChildText(play);
        Assert.False(play.transform.GetChild(1).gameObject.activeSelf);
        // The quit request is read back from EngineHost.QuitRequested.
        menu.QuitGame();
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void Pause_InTheRoomADoorLedTo_Escape_StopsTimeAndEllie_ShowsTheScreen_ViewsSwitch_ContinueResumes()
    {
        Start("Tutorial", () => { SceneBuilder.BuildDoor(new Vector3(0, 5, 0)); SceneBuilder.BuildPause(); },
            ("DrOffice", Room(() => SceneBuilder.BuildPause())));
        // Pause is tested in DrOffice, reached through the door and given its own BuildPause.
        PressE(0, 4.4f);
        Until(() => Scene == "DrOffice");
        EngineHost.RunFrames(2);
        var pause = Object.FindObjectOfType<PauseLogic>();
        Key(KeyCode.Escape);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(pause.pauseScreen.activeSelf && GameManager.PlayState.isPaused);
        var handler = Object.FindObjectOfType<PauseHandlerScript>();
        Assert.True(handler.buttons.activeSelf);
        // Move and attack input while paused leave Ellie at x = 0 and IDLE after ten frames. The
        // inputs are released afterwards so they do not act once play resumes.
        SceneBuilder.Send("Move", new Vector2(1, 0));
        SceneBuilder.Send("Attack", 1f);
        EngineHost.RunFrames(10);
        Assert.Equal(0f, SceneBuilder.Ellie.transform.position.x);
        Assert.Equal("IDLE", SceneBuilder.Ellie.actionState.CurrentState.name);
        SceneBuilder.Send("Move", Vector2.zero);
        SceneBuilder.Send("Attack", 0f);
        handler.OpenSettings();
        Assert.True(handler.settingsView.activeSelf && !handler.buttons.activeSelf);
        // OpenCheats replaces the settings view, and GoBack from cheats returns to the buttons.
        handler.OpenCheats();
        Assert.True(handler.cheatsView.activeSelf && !handler.settingsView.activeSelf);
        handler.GoBack();
        Assert.True(handler.buttons.activeSelf && !handler.cheatsView.activeSelf);
        handler.ContinueGame();
        Assert.True(Time.timeScale == 1f && !pause.pauseScreen.activeSelf && !GameManager.PlayState.isPaused);
        // Two Escapes pause and then resume, leaving timeScale at 1.
        Key(KeyCode.Escape);
        Key(KeyCode.Escape);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void PopUp_OpensWithContent_AdvanceCloses_PopUpTriggerAndIndicatorOnTouch()
    {
        PopUpInvoker popUp = null;
        GameObject notice = null, indicator = null;
        PopUpTrigger trigger = null;
        Start("AvaPart1", () =>
        {
            popUp = PopUp();
            notice = Notice("Notice");
            trigger = Touchable<PopUpTrigger>("PopUpArea", 6, 0);
            trigger.unityEvent = Event(_ => popUp.OpenPopUpWithContent(notice));
            var sign = Touchable<IndicatorTouchableObject>("Sign", -6, 0);
            // The indicator child is active while Ellie is on the sign and inactive once she
            // leaves.
            sign.canvasObject = indicator = SceneBuilder.Obj("indicator", sign.gameObject);
        });
        Step(-6, 0);
        Assert.True(indicator.activeSelf);
        Step(0, 0);
        Assert.False(indicator.activeSelf);

        // Touching the area opens notice and starts a cutscene. After lerpSpeed seconds the
        // content is fully opaque.
        Step(6, 0);
        Assert.True(trigger.isTouched && GameManager.PlayState.isCutscene);
        Seconds(popUp.lerpSpeed);
        Assert.True(popUp.isOpen);
        Assert.Equal(1f, popUp.content.GetComponent<Image>().color.a);
        // Advance on the pop-up's own PlayerInput closes it, clears content, ends the cutscene and
        // removes the trigger.
        popUp.GetComponent<PlayerInput>().Send("Advance", 1f);
        Seconds(popUp.lerpSpeed);
        Assert.True(!popUp.isOpen && popUp.content == null && !GameManager.PlayState.isCutscene);
        Assert.False(trigger); // done, it removes itself
        // The second open runs a full close first; the third open comes two frames into the next
        // close and must end open.
        popUp.OpenPopUpWithContent(notice);
        Seconds(popUp.lerpSpeed);
        popUp.GetComponent<PlayerInput>().Send("Advance", 1f);
        EngineHost.RunFrames(2);
        popUp.OpenPopUpWithContent(notice); // again while the close fade runs
        Seconds(popUp.lerpSpeed);
        Assert.True(popUp.isOpen && popUp.content && GameManager.PlayState.isCutscene);
    }

    [Fact]
    public void PopUpBox_Slides_InvokersFireTheirEvents()
    {
        PopUpBox box = null;
        var touched = new List<IActor>();
        var used = new List<IActor>();
        Start("AvaPart1", () =>
        {
            var go = SceneBuilder.Obj("Box");
            go.AddComponent<RectTransform>();
            box = go.AddComponent<PopUpBox>();
            // Closed, the box rests 400 units right; open, at the anchored origin.
            box.outPosition = new Vector2(400, 0);
            box.contentObjects.items = new List<GameObject> { SceneBuilder.Obj("content", go) };
            Touchable<InvokerTouchableObject>("Area", 6, 0).unityEvent = Event(touched.Add);
            var lever = SceneBuilder.Obj("Lever", null, -6, 0).AddComponent<InvokerInteractableObject>();
            lever.interactCollider = SceneBuilder.Box(lever.gameObject, "interactbox", 0, 0, 1, 1, "interactbox", "", false);
            lever.unityEvent = Event(used.Add);
        });
        // Clicks toggle the box: open slides to the origin, close slides back to (400, 0) and
        // deactivates the content.
        box.OnMouseClick();
        Seconds(box.lerpSpeed);
        Assert.True(box.IsOpen());
        Assert.Equal(Vector2.zero, box.GetComponent<RectTransform>().anchoredPosition);
        box.OnMouseClick();
        Seconds(box.lerpSpeed);
        Assert.Equal(new Vector2(400, 0), box.GetComponent<RectTransform>().anchoredPosition);
        Assert.False(box.contentObjects.items[0].activeSelf);
        box.OnMouseClick();
        Seconds(box.lerpSpeed);
        // Click four starts a close, and click five, two frames later, reopens with the content
        // active.
        box.OnMouseClick();
        EngineHost.RunFrames(2);
        box.OnMouseClick(); // opened again during the close slide
        Seconds(box.lerpSpeed);
        Assert.True(box.IsOpen() && box.contentObjects.items[0].activeSelf);

        // Stepping in and then moving 0.1 inside the area fires the touch event once, with Ellie
        // as the actor.
        Step(6, 0);
        Step(6, 0.1f);
        Assert.Equal(new IActor[] { Ellie }, touched);
        // The lever fires on Interact only while Ellie stands at it, passing Ellie as the actor.
        Step(-6, 0);
        SceneBuilder.Send("Interact", 1f);
        EngineHost.RunFrames(2);
        Assert.Equal(new IActor[] { Ellie }, used);
    }

    [Fact]
    public void PerksUI_ShowsThePerksOfEllie_sEmotion()
    {
        PerksUI perks = null;
        Start("AvaPart1", () =>
        {
            var go = SceneBuilder.Obj("Perks");
            perks = go.AddComponent<PerksUI>();
            perks.entity = Ellie;
            perks.advantagePerkObject = SceneBuilder.Obj("adv", go);
            perks.disadvantagePerkObject = SceneBuilder.Obj("disadv", go);
            perks.imageAdv = perks.advantagePerkObject.AddComponent<Image>();
            perks.baseAdv = SceneBuilder.Obj("base", perks.advantagePerkObject).AddComponent<Image>();
            perks.textAdv = SceneBuilder.Obj("text", perks.advantagePerkObject).AddComponent<TextMeshProUGUI>();
            perks.imageDisadv = perks.disadvantagePerkObject.AddComponent<Image>();
            perks.baseDisadv = SceneBuilder.Obj("base", perks.disadvantagePerkObject).AddComponent<Image>();
            perks.textDisadv = SceneBuilder.Obj("text", perks.disadvantagePerkObject).AddComponent<TextMeshProUGUI>();
        });
        // The perk panels stay hidden until Ellie changes emotion.
        Assert.False(perks.advantagePerkObject.activeSelf);
        // Filling ANGER and then sending EmotionAnger switches Ellie's emotion. Three frames later
        // the perks UI shows ANGER's two texts.
        Ellie.GainEmotion(Emotion.ANGER, 1f);
        SceneBuilder.Send("EmotionAnger", 1f);
        EngineHost.RunFrames(3);
        Assert.Equal(Emotion.ANGER, Ellie.CurrentEmotion);
        Assert.True(perks.advantagePerkObject.activeSelf);
        Assert.Equal("All attacks hit much stronger", perks.textAdv.text);
        Assert.Equal("Movement speed and Dashes are slower", perks.textDisadv.text);
        // Hovering fades the texts in to full alpha over tweenTime.
        perks.OnMouseEnter();
        Seconds(perks.tweenTime);
        Assert.Equal(1f, perks.textAdv.color.a);
    }

    [Fact]
    public void Timer_HidesItsObject_AndTheCutsceneStateHoldsEllie()
    {
        GameObject hint = null;
        // Timer deactivates its object after about 20 s: active at 19 s, inactive by 20.1 s.
        Start("Tutorial", () => (hint = SceneBuilder.Obj("Hint")).AddComponent<Timer>());
        Seconds(19);
        Assert.True(hint.activeSelf);
        Seconds(1.1f);
        Assert.False(hint.activeSelf);

        // In the cutscene state, move input leaves Ellie at x = 0. After ExitCutScene the same
        // input moves her past 0.5 within ten frames.
        GameManager.PlayState.EnterCutScene();
        SceneBuilder.Send("Move", new Vector2(1, 0));
        EngineHost.RunFrames(10);
        Assert.Equal(0f, Ellie.transform.position.x);
        GameManager.PlayState.ExitCutScene();
        SceneBuilder.Send("Move", new Vector2(1, 0));
        EngineHost.RunFrames(10);
        Assert.True(Ellie.transform.position.x > 0.5f);
    }
}
