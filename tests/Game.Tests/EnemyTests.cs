/*
 * Drives whole scenes frame by frame to check enemies, bosses and world objects end to end. Each
 * test builds its world through the static WorldBuilder helpers (Room, World, BuildBrainy,
 * BuildAngel and the like) or LevelBuilder.Start. It then steps the engine with Frames, RunUntil
 * or EngineHost.RunFrames and reads state names, stats, signals and whether objects are active.
 * Ellie is driven by sending input actions through SceneBuilder.Send, so her moves and swings take
 * the same path as in play. PlayerPrefs values (difficulty, hpUse, Room1, Room2) steer damage and
 * enemy emotions.
 */
using System.Collections.Generic;
using System.Linq;
using EmotionNS;
using UnityEngine;
using Xunit;
using static WorldBuilder;
using Object = UnityEngine.Object;

/// <summary>The enemies, bosses and world objects, each from its start as the scene joins the parts.</summary>
public class EnemyTests
{
    static BillEnemyEntity Bill => SceneBuilder.Enemy;
    static EllieEntity Ellie => SceneBuilder.Ellie;
    /// <summary>
    /// Reads the name of the entity's current action state, compared below against names such as
    /// "MOVE", "HURT" and "DEAD".
    /// </summary>
    static string State(EntitiesNS.LiveEntity e) => e.actionState.CurrentState.name;

    /// <summary>The colour is the emotion's entry of the first palette.</summary>
    static void AssertTint(Emotion emotion, Color c)
    {
        var want = GameManager.ColorPalettes.palettes[0][GameManager.GetEmotionIndex(emotion)];
        // Only r, g and b count, so alpha is ignored; their summed absolute difference must stay
        // under 0.01, and a failure message shows both colours.
        Assert.True(Mathf.Abs(c.r - want.r) + Mathf.Abs(c.g - want.g) + Mathf.Abs(c.b - want.b) < 0.01f, c + " vs " + want);
    }

    /// <summary>
    /// Tests that use this put the target at x -1.2, just west of Ellie at the origin, so the swing
    /// reaches it.
    /// </summary>
    static void FaceWestAndAttack()
    {
        SceneBuilder.Send("Move", new Vector2(-1, 0));
        // Two frames of held input let the move register so her facing turns west before the input
        // returns to zero and she stands still.
        EngineHost.RunFrames(2);
        SceneBuilder.Send("Move", Vector2.zero);
        SceneBuilder.Send("Attack", 1f);
    }

    [Fact]
    public void Chase_EllieEntersTheAggroBox_EnemyMovesTowardHerFacingSnapped()
    {
        Room();
        var move = (EnemyMoveCtrl)Bill.MoveCtrl;
        var facings = new List<Vector2>();
        // Records every facing the move controller signals, so the test can check the new facing
        // was announced and not only stored.
        move.signalBus.On<Dictionary<string, Vector2>>("facingDirectionChange", d => facings.Add(d["new"]));

        SceneBuilder.Send("Move", new Vector2(-1, 0)); // Ellie walks west, toward Bill at (-7, 0)
        Frames(0.6f);

        Assert.Equal("MOVE", State(Bill));
        // Moving past x -6.9 shows Bill walked east toward Ellie.
        Assert.True(Bill.transform.position.x > -6.9f);
        // The facing must be one of GameManager.Directions, a snapped direction rather than the
        // raw line to Ellie, and point east.
        Assert.Contains(move.facingDir, GameManager.Directions);
        Assert.True(move.facingDir.x > 0);
        Assert.Contains(move.facingDir, facings);
    }

    [Fact]
    public void Block_TheGuardBoxFacingEllieTakesHerHit_UnBlockPutsItAway()
    {
        BrainyEnemyEntity brainy = null; // Bill never guards; a brainy keeps the enemies' own guard
        GameObject low = null, high = null;
        World(Vector3.zero, () =>
        {
            brainy = BuildBrainy(new Vector3(20, 0, 0), Emotion.NEUTRAL); // out of sight until it blocks
            low = SceneBuilder.Box(brainy.gameObject, "guardbox", 0, 0, 1.6f, 1.8f, "guardbox", "hitbox").gameObject; // faces left and down
            high = SceneBuilder.Box(brainy.gameObject, "guardbox", 0, 0, 1.6f, 1.8f, "guardbox", "hitbox").gameObject;
            // Both guard boxes start off; Block has to switch on the one matching the facing.
            low.SetActive(false);
            high.SetActive(false);
        });
        var action = (EnemyActionCtrl)brainy.ActionCtrl;
        brainy.FacingDirection = Vector2.left;
        action.Block();
        Assert.Equal("BLOCK", State(brainy));
        // Facing left picks the first guard box and leaves the second off.
        Assert.True(low.activeSelf && !high.activeSelf);
        action.UnBlock();
        Assert.Equal("IDLE", State(brainy));
        Assert.False(low.activeSelf);

        action.Block();
        // At x 1.2 the raised guard sits next to Ellie at the origin, in reach of her swing.
        brainy.transform.position = new Vector3(1.2f, 0, 0);
        float hp = brainy.Stats.HP;
        SceneBuilder.Send("Attack", 1f);
        Frames(0.5f);
        // SP is below SP_USE: half of her hit gets through, not all of it.
        Assert.Equal(hp - Ellie.Stats.ATK / 2, brainy.Stats.HP, 3);

        brainy.actionState.SwitchToState("IDLE");
        action.Block();
        brainy.Stats.DEF = 0; // and half at DEF 0 too
        // From the HP left after her hit, TakeBlock(4) is expected to remove 2 more.
        action.TakeBlock(4);
        Assert.Equal(hp - Ellie.Stats.ATK / 2 - 2, brainy.Stats.HP, 3);
    }

    [Fact]
    public void Melee_EllieInTheLookCast_HitsByAtkTimesDifficulty_ThenPostAttackAndIdle()
    {
        Room();
        // Difficulty is read from PlayerPrefs; at 2 it doubles the enemy's hit, as the expected HP
        // below shows.
        PlayerPrefs.SetFloat("difficulty", 2f);
        Bill.transform.position = new Vector3(-1.2f, 0, 0); // Ellie stands in its look cast
        var states = new List<string>();
        // Collects each new state's name in order, so the whole attack sequence can be compared
        // afterwards.
        Bill.actionState.signalBus.On<Dictionary<string, object>>("stateChange",
            d => states.Add(((StateMachineNS.State)d["new"]).name));

        Assert.True(RunUntil(() => Ellie.Stats.HP < 100, 2f));
        Assert.Equal(100 - 1.5f * 2, Ellie.Stats.HP, 3); // ANGER ATK 1.5, difficulty 2
        // One landed ANGER hit leaves 0.334 in Ellie's ANGER fill.
        Assert.Equal(0.334f, Ellie.EmotionModel.GetEmotionFill(Emotion.ANGER), 3);
        Assert.True(RunUntil(() => states.Contains("IDLE"), 2f));
        // Only the first three recorded states are compared; whatever follows does not matter.
        Assert.Equal(new[] { "ATTACK", "POSTATTACK", "IDLE" }, states.Take(3));
    }

    [Fact]
    public void Hurt_EllieHitsTheEnemy_HurtWithEnduranceAndHudShownThenHidden()
    {
        Room();
        PlayerPrefs.SetString("hpUse", "no"); // Ellie takes no damage, so Bill's own swings don't stop hers
        var hud = ((EnemyCanvasCtrl)Bill.CanvasCtrl).enemyHUD;
        // The HUD stays hidden until the enemy is hit.
        Assert.False(hud.activeSelf);
        Bill.transform.position = new Vector3(-1.2f, 0, 0);
        Bill.CurrentEmotion = Emotion.NEUTRAL; // no matchup: plain damage

        FaceWestAndAttack();
        Assert.True(RunUntil(() => Bill.Stats.HP < 10, 1f));

        Assert.Equal("HURT", State(Bill));
        Assert.True(hud.activeSelf);
        Assert.True(RunUntil(() => Bill.endurance < 1, 2f)); // after hurtTime
        // Endurance starts at 1, and one hurt lowers it by enduranceRate once hurtTime has passed.
        Assert.Equal(1 - Bill.enduranceRate, Bill.endurance, 3);
        // The HUD hides again by itself within 3 s.
        Assert.True(RunUntil(() => !hud.activeSelf, 3f));
    }

    [Fact]
    public void Death_LastHit_DeadEnemyDiedFadeAndAnOrbOfItsEmotionLeft()
    {
        Room();
        PlayerPrefs.SetString("hpUse", "no");
        Bill.transform.position = new Vector3(-1.2f, 0, 0);
        // HP 1 makes Ellie's single swing the last hit.
        Bill.Stats.HP = 1;
        bool died = false;
        Bill.signalBus.On("enemyDied", () => died = true);
        var sprite = Bill.SpriteCtrl.GetComponent<SpriteRenderer>();

        FaceWestAndAttack();
        Assert.True(RunUntil(() => died, 1f));
        Assert.Equal("DEAD", State(Bill));
        // Where he stood when he died, kept before the fade for the orb check.
        var diedAt = Bill.transform.position;
        Frames(0.35f);
        // About 0.35 s into the fade the alpha must be part way down, strictly between 0.01 and
        // 0.9.
        Assert.InRange(sprite.color.a, 0.01f, 0.9f);

        // The object is switched off when the fade ends; Single then requires exactly one ANGER
        // orb, Bill's emotion.
        Assert.True(RunUntil(() => !Bill.gameObject.activeSelf, 2f));
        var orb = Object.FindObjectsOfType<EmotionOrbInteractableObject>().Single(o => o.emotion == Emotion.ANGER);
        Assert.True(orb.transform.position.y < diedAt.y - 2.5f); // Bill drops it 3 below where he stands
    }

    [Fact]
    public void Emotion_SetsStatsAndTint_AndSetEmoOfEnemiesSplitsAGroupByTheRoomPrefs()
    {
        var enemies = new List<BaseEnemyEntity>();
        World(new Vector3(20, 20, 0), () =>
        {
            // The room outcomes are stored before the setters act, since they decide the enemies'
            // emotions.
            PlayerPrefs.SetString("Room1", "JOY");
            PlayerPrefs.SetString("Room2", "SAD");
            // Each setter type is paired with a builder for the enemy kind it handles; each group
            // gets two children spaced 3 apart.
            foreach (var (setter, make) in new (System.Type, System.Func<string, BaseEnemyEntity>)[] {
                (typeof(SetEmoOfEnemies), n => SceneBuilder.BuildEnemy<BillEnemyEntity>(n, Vector3.zero, Emotion.NEUTRAL)),
                (typeof(SetEmoOfBrainEnemies), n => SceneBuilder.BuildEnemy<BrainyEnemyEntity>(n, Vector3.zero, Emotion.NEUTRAL, null, null, typeof(BrainyActionCtrl))),
                (typeof(SetEmoOfEyeballEnemies), n => BuildEyeball(Vector3.zero, Emotion.NEUTRAL)) })
            {
                // The group object carries the setter component, added by its type.
                var group = SceneBuilder.Obj(setter.Name);
                group.AddComponent(setter);
                for (int i = 0; i < 2; i++)
                {
                    var e = make(setter.Name + i);
                    // With worldPositionStays false the child keeps its local placement, set to x
                    // 0 and 3 under the group.
                    e.transform.SetParent(group.transform, false);
                    e.transform.localPosition = new Vector3(i * 3, 0, 0);
                    enemies.Add(e);
                }
            }
        });
        // A tenth of a second of frames lets the setters act before the check.
        Frames(0.1f);

        // The counter emotion of each room's outcome: JOY -> ANGER for the first half, SAD -> FEAR.
        Assert.Equal("ANGER FEAR ANGER FEAR ANGER FEAR", string.Join(" ", enemies.Select(e => e.CurrentEmotion)));
        // The first Bill child, set to ANGER, whose stats and sprite colour follow its emotion.
        var angry = enemies[0];
        Assert.Equal(1.5f, angry.Stats.ATK, 3);
        AssertTint(Emotion.ANGER, angry.SpriteCtrl.GetComponent<SpriteRenderer>().color);
    }

    [Fact]
    public void EyeballShoots_DoShootEventSpawnsABlastThatHurtsEllie_AMissEndsAfterItsLifeTime()
    {
        EyeballEnemyEntity eye = null;
        // The SAD eyeball sits 3.5 west of Ellie.
        World(Vector3.zero, () => eye = BuildEyeball(new Vector3(-3.5f, 0, 0), Emotion.SAD));

        Assert.True(RunUntil(() => Ellie.Stats.HP < 100, 3f));
        // Single picks the one pooled projectile marked dead: the blast that hit Ellie.
        var shot = eye.projectilePool.Select(p => p.GetComponent<BlastProjectile>()).Single(b => b.isDead);
        Assert.True(shot.MotionDirection.x > 0.9f); // along the eyeball's facing, toward Ellie
        // One SAD hit leaves 0.334 in her SAD fill, as a single ANGER melee hit does for ANGER.
        Assert.Equal(0.334f, Ellie.EmotionModel.GetEmotionFill(Emotion.SAD), 3);

        // A shot fired north hits nothing and ends after its lifeTime.
        eye.FacingDirection = Vector2.up;
        ((EyeballActionCtrl)eye.ActionCtrl).SpawnProjectile();
        // The new shot is the only pooled blast that is active and not dead.
        var miss = eye.projectilePool.Select(p => p.GetComponent<BlastProjectile>()).Single(b => b.gameObject.activeSelf && !b.isDead);
        Assert.False(miss.IsDead());
        // Checking at lifeTime - 0.2 and again at lifeTime + 0.4 brackets the expiry: active
        // before it, off and dead after.
        Frames(miss.lifeTime - 0.2f);
        Assert.True(miss.gameObject.activeSelf);
        Frames(0.6f);
        Assert.False(miss.gameObject.activeSelf);
        Assert.True(miss.IsDead());
    }

    [Fact]
    public void BrainySelfDestructs_AGrowingExplosionHurtsEllieThenEndsOnItsDieEvent()
    {
        BrainyEnemyEntity brainy = null;
        // At x -1.5 the brainy starts close to Ellie.
        World(Vector3.zero, () => brainy = BuildBrainy(new Vector3(-1.5f, 0, 0), Emotion.NEUTRAL));

        Assert.True(RunUntil(() => brainy.isExploded, 2f));
        // Taken as soon as the explosion exists, before it is destroyed.
        var blast = Object.FindObjectOfType<BlastExplosion>();
        Assert.True(RunUntil(() => Ellie.Stats.HP < 100, 0.5f));
        Assert.Equal(70f, Ellie.Stats.HP, 3); // atkPower 30 x ATK 1
        // A scale above 1 shows the explosion has grown.
        Assert.True(blast.transform.localScale.x > 1f);
        Assert.False(brainy.gameObject.activeSelf); // hidden 0.2 s after "enemyDied"
        Assert.True(RunUntil(() => blast == null, 2f)); // Die at 0.6 s, destroyed 1 s later
    }

    [Fact]
    public void Jose_ChasesDashesAndRunsHisOwnAttack_HisDeathEmitsBossDiedAndTheClassroomSeesIt()
    {
        JoseBossEntity jose = null;
        ClassroomLevelManager level = null;
        // LevelBuilder.Start builds the AvaPart1 room around this and runs two frames.
        LevelBuilder.Start("AvaPart1", () =>
        {
            // Classroom builds its own Jose at x -30; level.jose is then pointed at one at x -4,
            // near Ellie.
            level = LevelBuilder.Classroom();
            level.jose = (jose = BuildJose(new Vector3(-4, 0, 0))).gameObject;
        });
        var move = (JoseMoveCtrl)jose.MoveCtrl;
        Assert.True(RunUntil(() => State(jose) == "MOVE", 1f));
        Assert.True(RunUntil(() => move.isPreAttacking, 2f));  // the dash before the lunge
        Assert.True(RunUntil(() => State(jose) == "ATTACK", 2f));
        Assert.True(RunUntil(() => Ellie.Stats.HP < 100, 1f));
        // Jose's own Attack plays his "hit" clip on a landed hit (the base one does not).
        Assert.Contains(jose.AudioCtrl.GetComponents<AudioSource>(), a => a.clip?.name == "hit");

        bool bossDied = false;
        jose.signalBus.On("bossDied", () => bossDied = true);
        // Hurt(100) must emit bossDied at once, before any frame runs.
        jose.Hurt(100);
        Assert.True(bossDied);
        Assert.True(jose.IsDead());
        // Two frames let the classroom react: ANGER is stored under Room1 and the door opens.
        EngineHost.RunFrames(2);
        Assert.Equal("ANGER", PlayerPrefs.GetString("Room1"));
        Assert.True(level.door.activeSelf);
    }

    [Fact]
    public void Angel_WindsUpThenARayAimedAtEllieHurtsHer_KilledMidAttackItsDeathSetsIsBossDead()
    {
        AngelBossEntity angel = null;
        BossLevelManager level = null;
        World(Vector3.zero, () =>
        {
            Ellie.gameObject.name = "Player";
            angel = BuildAngel(new Vector3(-5, 0, 0), Emotion.FEAR);
            level = BuildBossRoom(angel);
        });
        var move = (AngeleyeMoveCtrl)angel.MoveCtrl;
        // The wind-up flag comes first, then a BlastRay appears.
        Assert.True(RunUntil(() => move.isAnticipating, 1f));
        Assert.True(RunUntil(() => Object.FindObjectOfType<BlastRay>() != null, 2f));
        var ray = Object.FindObjectOfType<BlastRay>();
        Assert.True(ray.rotation.x < 0); // from Ellie to the eye: the ray points at her
        Assert.True(RunUntil(() => Ellie.Stats.HP < 100, 2f));
        Assert.Equal(0.334f, Ellie.EmotionModel.GetEmotionFill(Emotion.FEAR), 3);

        Assert.True(RunUntil(() => State(angel) == "ATTACK", 3f)); // the blow lands mid-attack
        angel.Hurt(100);
        // A death mid-attack still reaches the level's isBossDead within 2 s, and the angel's
        // object ends up off.
        Assert.True(RunUntil(() => level.isBossDead, 2f));
        Assert.False(angel.gameObject.activeSelf);
    }

    [Fact]
    public void BossRoom_GroupsShowAsTheBossHpFalls_TheDoorWhenItDies_EmoTriggersSetTheEmotion()
    {
        AngelBossEntity angel = null;
        BossLevelManager level = null;
        GameObject area = null;
        World(new Vector3(0, 30, 0), () =>
        {
            PlayerPrefs.SetString("Room1", "JOY");
            PlayerPrefs.SetString("Room2", "FEAR");
            angel = BuildAngel(new Vector3(30, 0, 0), Emotion.NEUTRAL);
            level = BuildBossRoom(angel);
            // The SAD area is placed at x 30 under the level and starts off, so its effect is seen
            // only once it is switched on.
            area = SceneBuilder.Obj("SadArea", level.gameObject, 30, 0, "EmoTrigger");
            area.AddComponent<EmotionArea>().AreaEmotion = Emotion.SAD;
            area.AddComponent<BoxCollider2D>().isTrigger = true;
            area.SetActive(false);
        });
        Assert.Equal(1f, Ellie.EmotionModel.emotionfill.JOY);   // Room1's and Room2's outcomes carried over
        Assert.Equal(1f, Ellie.EmotionModel.emotionfill.FEAR);
        Assert.False(level.door.activeSelf);
        // The seven groups the fight reveals; JoyOrbs and FearOrbs are checked apart and must stay
        // off.
        var shown = new[] { level.brainEnemies, level.SPPacks, level.billEnemies, level.AngerOrbs, level.SadOrbs,
            level.eyeballEnemies, level.HPPacks };
        // Counts how many of the seven groups are active.
        int On() => shown.Count(g => g.activeSelf);

        float atk = angel.Stats.ATK;
        // HP 40 shows none, 37 shows two, 25 five and 12 all seven, each checked after three
        // frames.
        foreach (var (hp, groups) in new[] { (40f, 0), (37f, 2), (25f, 5), (12f, 7) })
        {
            angel.Stats.HP = hp;
            EngineHost.RunFrames(3);
            Assert.Equal(groups, On());
        }
        Assert.Equal(atk + 15, angel.Stats.ATK, 3); // each of the three stages raises the attack once
        Assert.False(level.JoyOrbs.activeSelf || level.FearOrbs.activeSelf);

        var worldEmotions = new List<Emotion>();
        // Collects every world emotion change emitted on the GameManager bus.
        GameManager.SignalBus.On<Emotion>(GameManager.Signals.WorldEmotionChange, worldEmotions.Add);
        // Switching the area on must set the angel to SAD and announce SAD as the world emotion.
        area.SetActive(true);
        EngineHost.RunFrames(2);
        Assert.Equal(Emotion.SAD, angel.CurrentEmotion);
        Assert.Contains(Emotion.SAD, worldEmotions);

        // Setting isBossDead directly stands for the death; one frame opens the door and hides the
        // enemy groups.
        level.isBossDead = true;
        EngineHost.RunFrame();
        Assert.True(level.door.activeSelf);
        Assert.False(level.billEnemies.activeSelf || level.eyeballEnemies.activeSelf || level.brainEnemies.activeSelf);
    }

    [Fact]
    public void SpawnOrbs_ThreeOrbsAlongTheDiagonalFromTheGivenPoint()
    {
        Room();
        var spawn = new GameObject("OrbSpawner").AddComponent<SpawnOrbs>();
        // One orb template per emotion, built under SceneBuilder.Prefabs.
        spawn.orbPrefabs = new[] { Emotion.JOY, Emotion.SAD, Emotion.FEAR }
            .Select(e => SceneBuilder.BuildOrb("Orb" + e, Vector3.zero, e, SceneBuilder.Prefabs).gameObject).ToArray();
        spawn.SpawnRandomOrbs(new Vector3(10, -4, 0));
        // Only orbs at x 10 or more come from this spawn; sorted by x they must step by (1, 1)
        // from the given point.
        var placed = Object.FindObjectsOfType<EmotionOrbInteractableObject>()
            .Where(o => o.transform.position.x >= 10).Select(o => o.transform.position).OrderBy(p => p.x);
        Assert.Equal(new[] { new Vector3(10, -4, 0), new Vector3(11, -3, 0), new Vector3(12, -2, 0) }, placed);
    }

    [Fact]
    public void Spawner_SpawnsTheWeightedPickWithItsEmotion_OutsideItsArea()
    {
        Spawner spawner = null;
        World(new Vector3(0, 30, 0), () =>
        {
            var bill = SceneBuilder.BuildEnemy<BillEnemyEntity>("Bill", Vector3.zero, Emotion.NEUTRAL);
            var brainy = BuildBrainy(Vector3.zero, Emotion.NEUTRAL);
            // Both enemies become templates under Prefabs, so the spawner copies them.
            bill.transform.SetParent(SceneBuilder.Prefabs.transform, false);
            brainy.transform.SetParent(SceneBuilder.Prefabs.transform, false);
            var go = SceneBuilder.Obj("Spawner", null, 10, 0);
            go.AddComponent<BoxCollider2D>().size = new Vector2(4, 2);
            spawner = go.AddComponent<Spawner>();
            spawner.favouredEmotion = Emotion.SAD;
            // The favoured SAD entry gains 10; the JOY entry of weight 0 is never picked.
            spawner.SpawnableEntities = new List<SpawnableEntity> {
                new SpawnableEntity { emotion = Emotion.SAD, weight = 0, prefab = brainy.gameObject },
                new SpawnableEntity { emotion = Emotion.JOY, weight = 0, prefab = bill.gameObject } };
        });
        var spawned = spawner.GetComponentInChildren<BaseEnemyEntity>();
        Assert.IsType<BrainyEnemyEntity>(spawned);
        Assert.Equal(Emotion.SAD, spawned.CurrentEmotion);
        // The spawn lands exactly 8, written 2 + 1 + 5, from the spawner's centre, outside its 4
        // by 2 box.
        Assert.Equal(2 + 1 + 5f, Vector2.Distance(spawned.transform.position, spawner.transform.position), 3);
        Assert.True(spawned.gameObject.activeInHierarchy);
    }

    [Fact]
    public void Wisp_FollowsEllie_FacingSignalledAndTintedByItsEmotion()
    {
        PatientWispEntity wisp = null;
        var facings = new List<Vector2>();
        World(Vector3.zero, () =>
        {
            // The JOY wisp starts 6 east of Ellie at the origin.
            wisp = BuildWisp(new Vector3(6, 0, 0), Emotion.JOY);
            wisp.MoveCtrl.signalBus.On<Dictionary<string, Vector2>>("facingDirectionChange", d => facings.Add(d["new"]));
        });

        Frames(1f);
        Assert.Equal(4f, wisp.transform.position.x, 1); // speed 2 toward her
        // The last signalled facing points left, toward Ellie.
        Assert.Equal(Vector2.left, facings.Last());
        Assert.True(wisp.SpriteCtrl.animator.GetCurrentAnimatorStateInfo(0).IsName("Wisp-IDLE-BR"));
        AssertTint(Emotion.JOY, wisp.SpriteCtrl.spriteRendererToColor.color);
    }

    [Fact]
    public void DisappearOnHit_EllieHitsIt_ItBreaksAndGoes_DestructableShowsItsPromptInReach()
    {
        DisappearOnHit book = null;
        GameObject prompt = null;
        World(Vector3.zero, () =>
        {
            var go = SceneBuilder.Obj("Book", null, -1.2f, 0);
            book = go.AddComponent<DisappearOnHit>();
            var animator = go.AddComponent<Animator>();
            // bookIdle loops; bookBreak plays once over 0.5 s.
            animator.AddClip(SceneBuilder.Clip("bookIdle", 1f, true));
            animator.AddClip(SceneBuilder.Clip("bookBreak", 0.5f, false));
            book.contactCollider = SceneBuilder.Box(go, "hurtbox", 0, 0, 0.8f, 0.8f, "hurtbox", "");
            var crate = SceneBuilder.Obj("Crate", null, 5, 0);
            crate.layer = SceneBuilder.InteractableLayer;
            crate.AddComponent<BoxCollider2D>();
            prompt = SceneBuilder.Obj("prompt", crate, 0, 1);
            // Set writes the private _canvas field, so this prompt object is the one the
            // Destructable shows and hides.
            SceneBuilder.Set(crate.AddComponent<Destructable>(), "_canvas", prompt);
        });
        Assert.False(book.IsDead());
        FaceWestAndAttack();
        Frames(0.3f);
        // 0.3 s after the swing the book plays bookBreak.
        Assert.True(book.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("bookBreak"));
        Frames(1f);
        // A second later the book is switched off and counts as dead.
        Assert.False(book.gameObject.activeSelf);
        Assert.True(book.IsDead());

        Assert.False(prompt.activeSelf);
        // At x 4.6 Ellie is 0.4 from the crate at x 5, in reach; back at the origin the prompt
        // hides again.
        Ellie.transform.position = new Vector3(4.6f, 0, 0);
        EngineHost.RunFrames(2);
        Assert.True(prompt.activeSelf);
        Ellie.transform.position = Vector3.zero;
        EngineHost.RunFrames(2);
        Assert.False(prompt.activeSelf);
    }

    [Fact]
    public void Ascenders_SetABodysDepthOnTheStairsAndAlongTheRamp()
    {
        GameObject body = null;
        World(new Vector3(0, 30, 0), () =>
        {
            body = SceneBuilder.Obj("Crate", null, 0, 0);
            body.AddComponent<Rigidbody2D>().isKinematic = true;
            // The body's movebox collider is what the stairs and ramp colliders react to.
            SceneBuilder.Box(body, "movebox", 0, 0, 0.4f, 0.4f, "movebox entity", "entity", false);
            // Stairs at z 2 putting bodies 1 below them.
            var stairs = SceneBuilder.Box(SceneBuilder.Obj("Stairs", null, 0, 0), "steps", 0, 0, 2, 2, "stairs", "movebox", false);
            stairs.transform.parent.position = new Vector3(0, 0, 2);
            stairs.gameObject.AddComponent<AscenderStairComp>().depth = -1;
            // A ramp from y -4 up to 0, its points 0..4 above its object, entered from its foot. It
            // reads the body's world y against its points, so its depth runs from depthEnd at the foot.
            var ramp = SceneBuilder.Obj("Ramp", null, 10, -4);
            var ascender = ramp.AddComponent<AscenderComp>();
            var slope = SceneBuilder.Obj("slope", ramp);
            var comp = slope.AddComponent<ColliderLayerComp>();
            comp.collisionLayers.Add("slope");
            comp.targetLayers.Add("movebox");
            (comp.depthStart, comp.depthEnd) = (0f, 4f);
            // The points span local y 0 to 4; with the ramp at y -4 they cover world y -4 to 0.
            slope.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-1, 0), new Vector2(1, 0), new Vector2(1, 4), new Vector2(-1, 4) };
            ascender.slopeComp = slope;
            // The foot box just below the ramp is where the body enters it.
            ascender.enterComps = new[] { SceneBuilder.Box(ramp, "foot", 0, -0.5f, 2, 1, "slope", "movebox", false).gameObject };
        });
        // The body starts on the stairs at the origin, so z is 2 + (-1) = 1.
        Assert.Equal(1f, body.transform.position.z, 3);

        body.transform.position = new Vector3(10, -3.9f, 0); // at the foot
        EngineHost.RunFrames(2);
        // At y -3.9, 0.1 up the ramp, the depth is 3.9.
        Assert.Equal(3.9f, body.transform.position.z, 2);
        body.transform.position = new Vector3(10, -2, 0);    // half way up
        EngineHost.RunFrames(2);
        // At y -2, half way, the depth is 2: it falls from 4 at the foot toward 0 at the top, here
        // equal to -y.
        Assert.Equal(2f, body.transform.position.z, 2);
        body.transform.position = new Vector3(10, -0.5f, 0); // near the top; off the ramp it snaps to depthStart
        EngineHost.RunFrames(2);
        body.transform.position = new Vector3(10, 5, 0);
        EngineHost.RunFrames(2);
        Assert.Equal(0f, body.transform.position.z, 3);
    }

    [Fact]
    public void EmotionProp_RecoloursOnWorldEmotionChange_TreesSway()
    {
        SpriteRenderer prop = null, tinted = null;
        GameObject tree = null;
        World(new Vector3(0, 30, 0), () =>
        {
            tinted = SceneBuilder.Obj("Tinted", null, 6, 0).AddComponent<SpriteRenderer>();
            tinted.gameObject.AddComponent<ColorModulator>().intensity = 0; // its slider at 0
            var go = SceneBuilder.Obj("Bush", null, 3, 0);
            prop = go.AddComponent<SpriteRenderer>();
            go.AddComponent<EmotionPropObject>().lerpTime = 0.5f;
            tree = SceneBuilder.Obj("Tree", null, -3, 0);
            tree.AddComponent<TreeWindAnimation>();
            tree.AddComponent<TreeLiveness>();
        });
        // With intensity 0 the material colour stays white.
        Assert.Equal(Color.white, tinted.sharedMaterial.color);
        GameManager.SignalBus.Emit(GameManager.Signals.WorldEmotionChange, Emotion.SAD);
        // 0.25 s is mid-way through the 0.5 s fade.
        Frames(0.25f);
        Assert.NotEqual(Color.white, prop.color); // fading
        Frames(0.4f);
        // By 0.65 s the fade is over and the prop shows SAD's palette colour.
        AssertTint(Emotion.SAD, prop.color);

        var ys = new List<float>();
        var angles = new List<float>();
        // Eight samples 0.4 s apart catch the sway at several points.
        for (int i = 0; i < 8; i++)
        {
            Frames(0.4f);
            ys.Add(tree.transform.position.y);
            // eulerAngles.z runs 0 to 360; adding 180, taking the remainder and subtracting 180
            // maps it to -180..180, so 359 becomes -1.
            angles.Add((tree.transform.eulerAngles.z + 180f) % 360f - 180f);
        }
        // The tree must move more than 0.05 in y yet stay within 0.1 of y 0, and tilt past 1
        // degree but never past 3; the small margins absorb float error.
        Assert.True(ys.Max() - ys.Min() > 0.05f && ys.All(y => Mathf.Abs(y) <= 0.1f + 1e-4f));
        Assert.True(angles.Max() > 1f && angles.All(a => Mathf.Abs(a) <= 3f + 1e-3f));
    }
}
