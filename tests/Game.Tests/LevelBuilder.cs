using System;
using System.Diagnostics;
using System.Threading;
using Dialogue_Scripts;
using EmotionNS;
using EntitiesNS;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Level objects that the Tutorial room lacks, built with SceneBuilder's pieces and their fields set
/// as a scene file would hold them.
/// </summary>
static class LevelBuilder
{
    /// <summary>Registers the scenes (a play room each: see Room), starts the first and runs its Starts.</summary>
    public static void Start(string scene, Action build, params (string name, Action build)[] more)
    {
        EngineHost.Reset();
        SceneManager.Register(scene, Room(build));
        foreach (var (name, b) in more) SceneManager.Register(name, b);
        EngineHost.Start(scene);
        EngineHost.RunFrames(2);
    }

    /// <summary>GameManager, dialogue box, Ellie with her HUD, the loader, then what build adds.</summary>
    public static Action Room(Action build) => () =>
    {
        SceneBuilder.BeginScene();
        SceneBuilder.BuildGameManager();
        SceneBuilder.BuildDialogueBox();
        SceneBuilder.VFX = SceneBuilder.BuildVFX();
        var ellie = SceneBuilder.Ellie = SceneBuilder.BuildEllie(Vector3.zero);
        // Her collider that the walk-in triggers (InteractWithDoor, BookInteraction, Park) know by tag.
        ellie.transform.Find("touchbox").gameObject.tag = "Player";
        SceneBuilder.Loader = SceneBuilder.BuildLoader(SceneBuilder.BuildHUD(ellie));
        build?.Invoke();
        SceneBuilder.EndScene();
    };

    public static EllieEntity Ellie => SceneBuilder.Ellie;
    public static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>Ellie steps to (x, y); the physics step sends the trigger messages.</summary>
    public static void Step(float x, float y)
    {
        Ellie.transform.position = new Vector3(x, y, 0);
        EngineHost.RunFrames(3);
    }

    /// <summary>Ellie steps to (x, y) and presses E, the Interactor's key.</summary>
    public static void PressE(float x, float y)
    {
        Step(x, y);
        Key(KeyCode.E);
    }

    public static void Key(KeyCode key)
    {
        Input.SetKey(key, true);
        EngineHost.RunFrame();
        Input.SetKey(key, false);
        EngineHost.RunFrame();
    }

    public static void Seconds(float s) => EngineHost.RunFrames((int)(s * 60) + 1);

    /// <summary>Runs frames until done; the loader's Task.Delay ticks in real time, so within 20 s.</summary>
    public static void Until(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.Elapsed.TotalSeconds < 20, "timed out in " + Scene);
            EngineHost.RunFrame();
            Thread.Sleep(1);
        }
    }

    /// <summary>"Name: sentence" of the dialogue box, or null while it is hidden.</summary>
    public static string Shown
    {
        get
        {
            var box = SceneBuilder.DialogueBox.dialogueBox;
            if (!box.activeInHierarchy) return null;
            return box.transform.Find("Name").GetComponent<Text>().text + ": "
                + box.transform.Find("Dialogue").GetComponent<Text>().text;
        }
    }

    /// <summary>An E-interactable (Desk, Teddy, Letter, Book, NPCDialogue...) speaking its lines.</summary>
    public static T Item<T>(string name, float x, float y, params string[] lines) where T : MonoBehaviour, IInteractables
    {
        var item = SceneBuilder.Pickup<T>(SceneBuilder.Obj(name, null, x, y), "");
        item.GetComponent<DialogueTrigger>().dialogue = new Dialogue(name, lines);
        var sound = item.gameObject.AddComponent<AudioSource>();
        sound.clip = SceneBuilder.Sound("read");
        if (typeof(T).GetField("readBook") != null) SceneBuilder.Set(item, "readBook", sound);
        return item;
    }

    /// <summary>A touch area: a "triggerbox" collider that counts Ellie's touch box.</summary>
    public static T Touchable<T>(string name, float x, float y) where T : TouchableObject
    {
        var go = SceneBuilder.Obj(name, null, x, y);
        var t = go.AddComponent<T>();
        SceneBuilder.Set(t, "touchCollider", SceneBuilder.Box(go, "touchbox", 0, 0, 1f, 1f, "triggerbox", "touchbox"));
        return t;
    }

    /// <summary>The UnityEvent Unity would create from scene data, with one listener.</summary>
    public static UnityEvent<IActor> Event(UnityAction<IActor> listener)
    {
        var e = new UnityEvent<IActor>();
        e.AddListener(listener);
        return e;
    }

    /// <summary>The pop-up canvas, with the UI's own PlayerInput (Advance closes the pop-up).</summary>
    public static PopUpInvoker PopUp()
    {
        var go = SceneBuilder.Obj("PopUp");
        go.AddComponent<Canvas>();
        go.AddComponent<PlayerInput>();
        return go.AddComponent<PopUpInvoker>();
    }

    /// <summary>A pop-up content template (a notification).</summary>
    public static GameObject Notice(string name)
    {
        var go = SceneBuilder.Obj(name, SceneBuilder.Prefabs);
        go.AddComponent<RectTransform>();
        go.AddComponent<Image>();
        return go;
    }

    /// <summary>Room 1 (AvaPart1): Jose, the letters and enemies, the hidden door, the pop-up, the music.</summary>
    public static ClassroomLevelManager Classroom()
    {
        var level = SceneBuilder.Obj("ClassroomLevelManager").AddComponent<ClassroomLevelManager>();
        level.player = Ellie.gameObject;
        level.jose = WorldBuilder.BuildJose(new Vector3(-30, 0, 0)).gameObject;
        level.door = SceneBuilder.BuildDoor(new Vector3(0, 8, 0)).gameObject;
        level.letters = SceneBuilder.Obj("Letters");
        level.enemies = SceneBuilder.Obj("Enemies");
        level.popUpInvoker = PopUp();
        level.JoyNotification = Notice("JoyNotification");
        level.AngerNotification = Notice("AngerNotification");
        level.bossMusic = SceneBuilder.Sound("boss-music", 60f);
        var music = SceneBuilder.Camera.cameraObject.AddComponent<AudioSource>();
        music.clip = SceneBuilder.Sound("classroom-music", 60f);
        music.volume = 0.8f;
        SceneBuilder.Obj("LetterCounter").AddComponent<LetterCounter>();
        return level;
    }

    /// <summary>Room 2 (Gracie): the eyeball, teddies, Gracie, the hidden door, the pop-up.</summary>
    public static GracieLevelManager Gracie()
    {
        var level = SceneBuilder.Obj("GracieLevelManager").AddComponent<GracieLevelManager>();
        level.player = Ellie.gameObject;
        var eyeball = WorldBuilder.BuildEyeball(new Vector3(30, 0, 0), Emotion.ANGER);
        eyeball.gameObject.AddComponent<DialogueTrigger>().dialogue = new Dialogue("Eyeball", new[] { "No..." });
        level.Enemy = eyeball.gameObject;
        level.door = SceneBuilder.BuildDoor(new Vector3(0, 8, 0)).gameObject;
        level.Teddies = SceneBuilder.Obj("Teddies");
        level.Gracie = SceneBuilder.Obj("Gracie");
        level.Enemies = SceneBuilder.Obj("Enemies");
        level.popUpInvoker = PopUp();
        level.SadNotification = Notice("SadNotification");
        level.FearNotification = Notice("FearNotification");
        SceneBuilder.Obj("TeddieCounter").AddComponent<TeddieCounter>();
        return level;
    }
}
