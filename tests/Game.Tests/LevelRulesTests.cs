/*
 * Checks three level rules on the running engine host. First, a door in each scene of the
 * eight-entry chain leads to the next scene, and Park leads nowhere. Second, the Gracie room
 * brings back the Room1 emotion and keeps whichever Room2 ending is recorded first. Third, the
 * dialogue box's sentence queue skips nulls, drops an unfinished dialogue and reports what is left
 * over the signal bus.
 */
using System.Collections.Generic;
using Dialogue_Scripts;
using EmotionNS;
using UnityEngine;
using Xunit;
using static LevelBuilder;

/// <summary>The rules the levels rest on: the door chain, the room endings, the dialogue queue.</summary>
public class LevelRulesTests
{
    /// <summary>
    /// Order the doors walk through. The test starts at index 1, and the last entry, Park, is the
    /// dead end.
    /// </summary>
    static readonly string[] Chain =
        { "Tutorial", "DrOffice", "AvaPart1", "DrOfficeAfterAva", "Gracie", "DrOfficeAfterGracie", "Boss", "Park" };

    [Fact]
    public void DoorChain_EachSceneLeadsToTheNext_AndParkIsTheEnd()
    {
        // One room factory is registered under every scene name, so each scene has the same door 5
        // units up. PressE(0, 4.4f) presses E just below it.
        var doorRoom = Room(() => SceneBuilder.BuildDoor(new Vector3(0, 5, 0)));
        EngineHost.Reset();
        foreach (var scene in Chain) UnityEngine.SceneManagement.SceneManager.Register(scene, doorRoom);
        EngineHost.Start(Chain[1]); // the first hop is LevelTests' door
        EngineHost.RunFrames(2);
        // The list starts with the scene the test began in, so after the loop it holds Chain[1]
        // through Park, seven names.
        var visited = new List<string> { Scene };
        while (Scene != "Park")
        {
            var from = Scene;
            PressE(0, 4.4f);
            // The loop waits for the scene name to change, then runs two more frames so the new
            // scene's objects update before its door is pressed.
            Until(() => Scene != from);
            EngineHost.RunFrames(2);
            visited.Add(Scene);
        }
        Assert.Equal(Chain[1..], visited);

        // Pressing the Park door and waiting 3 s must neither change the scene nor show the
        // loader.
        PressE(0, 4.4f);
        Seconds(3);
        Assert.Equal("Park", Scene);
        Assert.False(SceneBuilder.Loader.toShow.activeSelf);
    }

    [Fact]
    public void Gracie_BringsBackRoom1_EyeballDyingGivesFear_TheFirstEndingWins()
    {
        GracieLevelManager level = null;
        // Room1 is set before the level is built; the first assertion expects it back as a full
        // JOY gauge.
        Start("Gracie", () =>
        {
            PlayerPrefs.SetString("Room1", "JOY");
            level = Gracie();
        });
        Assert.Equal(1f, Ellie.EmotionModel.emotionfill.JOY);
        Assert.False(level.door.activeSelf);

        // 9999 damage kills the eyeball in one hit. One frame later Room2 holds FEAR, FEAR is
        // full, the fear pop-up shows and the door is active.
        level.Enemy.GetComponent<EyeballEnemyEntity>().TakeDamage(Ellie, 9999f, Vector2.left);
        EngineHost.RunFrame();
        Assert.Equal("FEAR", PlayerPrefs.GetString("Room2"));
        Assert.Equal(1f, Ellie.EmotionModel.emotionfill.FEAR);
        Assert.Equal("FearNotification(Clone)", level.popUpInvoker.content.name);
        Assert.Equal("Eyeball: No...", Shown);
        Assert.True(level.door.activeSelf && !level.Teddies.activeSelf && !level.Gracie.activeSelf);

        // Six teddies would be the sad ending, but Room2 stays FEAR and SAD stays at 0, so the
        // first ending recorded wins.
        level.teddieCount = 6;
        EngineHost.RunFrames(2);
        Assert.Equal("FEAR", PlayerPrefs.GetString("Room2"));
        Assert.Equal(0f, Ellie.EmotionModel.emotionfill.SAD);
    }

    [Fact]
    public void DialogueQueue_SkipsNulls_DropsLeftovers_ReportsWhatIsLeft_ClosesWhenEmpty()
    {
        Start("DrOffice", null);
        var box = SceneBuilder.DialogueBox;
        var left = new List<int>();
        // Each NextSentence signal carries the queue after a sentence is taken, so its Count is
        // the number of sentences left.
        GameManager.SignalBus.On<Queue<string>>(GameManager.Signals.NextSentence, q => left.Add(q.Count));

        box.StartDialogue(new Dialogue("Ava", new[] { "One.", "Two.", "Three." }), "Ava");
        box.DisplayNextSentence();
        // Starting Gracie's dialogue while Ava's still holds "Three." drops that leftover. The
        // expected [2, 1, 1] means two left after One., one after Two. and one after Hi., so the
        // nulls are not counted.
        box.StartDialogue(new Dialogue("Gracie", new[] { null, "Hi.", null, "Bye." }), "Gracie");
        Assert.Equal("Gracie: Hi.", Shown);
        Assert.Equal(new[] { 2, 1, 1 }, left);
        box.DisplayNextSentence();
        Assert.Equal("Gracie: Bye.", Shown);
        // Advancing with nothing left closes the box: Shown is null and the name text is emptied.
        box.DisplayNextSentence();
        Assert.Null(Shown);
        Assert.Equal("", box.dialogueBox.transform.Find("Name").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void DialogueQueue_AnAdvanceRestartsTheWait()
    {
        Start("DrOffice", null);
        var box = SceneBuilder.DialogueBox;
        box.StartDialogue(new Dialogue("Ava", new[] { "One.", "Two.", "Three." }), "Ava");
        // After 10 s on the first line, Enter moves to Two. Two. is still shown 15 s later and
        // Three. follows within 20 s, so the wait restarts at the advance.
        Seconds(10);
        SceneBuilder.Send("Enter", 1f);
        Seconds(15);
        Assert.Equal("Ava: Two.", Shown);
        Seconds(5);
        Assert.Equal("Ava: Three.", Shown);
    }
}
