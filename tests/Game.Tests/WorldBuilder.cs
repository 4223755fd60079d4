using System;
using EmotionNS;
using UnityEngine;
using UnityEngine.SceneManagement;
using static SceneBuilder;

/// <summary>
/// Builds, with SceneBuilder's pieces, what the Tutorial room lacks: a scene of its own holding the
/// GameManager, the dialogue box, the VFX manager and Ellie, plus what the test adds (bosses, projectiles, props...).
/// </summary>
public static class WorldBuilder
{
    /// <summary>A fresh engine with the Tutorial room, two frames run.</summary>
    public static void Room()
    {
        EngineHost.Reset();
        SceneBuilder.Start();
    }

    /// <summary>A fresh engine with a scene of Ellie at ellieAt and what build adds; two frames run.</summary>
    public static void World(Vector3 ellieAt, Action build)
    {
        EngineHost.Reset();
        SceneManager.Register("World", () =>
        {
            BeginScene();
            BuildGameManager();
            BuildDialogueBox();
            VFX = BuildVFX();
            Ellie = BuildEllie(ellieAt);
            build();
            EndScene();
        });
        EngineHost.Start("World");
        EngineHost.RunFrames(2);
    }

    public static void Frames(float seconds) => EngineHost.RunFrames((int)Math.Ceiling(seconds * 60));

    /// <summary>Runs frames until the condition holds, at most the given seconds; returns it.</summary>
    public static bool RunUntil(Func<bool> done, float seconds = 5f)
    {
        for (int i = 0; i < seconds * 60 && !done(); i++) EngineHost.RunFrame();
        return done();
    }

    /// <summary>A blank audio entry per key, for the controllers that play clips by key.</summary>
    public static void Sounds(BaseAudioCtrl audio, params string[] keys)
    {
        foreach (var k in keys)
            audio.audioClips.Add(new BaseAudioCtrl.AudioEntry { key = k, clips = { Sound(k) } });
    }

    /// <summary>
    /// A blast projectile template under Prefabs: a kinematic body with its move controller, a
    /// move box that stops on walls, a hit box that hits hurt boxes, and a sprite child.
    /// </summary>
    public static GameObject BuildProjectile(string name)
    {
        var go = Obj(name, Prefabs);
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        var blast = go.AddComponent<BlastProjectile>();
        var move = go.AddComponent<ProjectileMoveCtrl>();
        blast.MoveCtrl = move;
        blast.CollisionCtrl = go.AddComponent<CollisionCtrl>();
        blast.blast = go.AddComponent<AudioSource>();
        blast.blast.clip = Sound("blast");
        var sprite = Obj("sprite", go);
        blast.renderersToColor = new Renderer[] { sprite.AddComponent<SpriteRenderer>() };
        sprite.AddComponent<Animator>();
        sprite.AddComponent<VisibilityHandler>();
        move.moveCollider = Box(go, "movebox", 0, 0, 0.3f, 0.3f, "movebox", "wall");
        Circle(go, "hitbox", 0, 0, 0.3f, "hitbox", "hurtbox");
        return go;
    }

    /// <summary>An eyeball enemy whose attack clips send DoShoot to its root, where its Animator is.</summary>
    public static EyeballEnemyEntity BuildEyeball(Vector3 pos, Emotion emotion)
    {
        var eye = BuildEnemy<EyeballEnemyEntity>("Eyeball", pos, emotion, null, typeof(EyeballMoveCtrl), typeof(EyeballActionCtrl));
        var action = (EyeballActionCtrl)eye.ActionCtrl;
        eye.projectilePrefab = BuildProjectile("EyeShot");
        action.fireball = Obj("fireball", eye.gameObject, 0, 0.5f);
        ShootingClips(eye, "Eyeball");
        return eye;
    }

    /// <summary>
    /// Unity sends animation events to the Animator's own object: the shooters' Animator is on
    /// their root, where DoShoot is, and their attack clips send it 0.2 s into the swing.
    /// </summary>
    static void ShootingClips(BaseEnemyEntity enemy, string prefix)
    {
        var animator = enemy.gameObject.AddComponent<Animator>();
        enemy.SpriteCtrl.animator = animator;
        animator.AddClip(Clip(prefix + "-IDLE", 1f, true));
        foreach (var s in Suffixes) animator.AddClip(Clip(prefix + "-ATTACK" + s, 0.5f, false, (0.2f, "DoShoot")));
    }

    /// <summary>A brainy enemy whose explosion template grows and ends on its clip's Die event.</summary>
    public static BrainyEnemyEntity BuildBrainy(Vector3 pos, Emotion emotion)
    {
        var brainy = BuildEnemy<BrainyEnemyEntity>("Brainy", pos, emotion, null, null, typeof(BrainyActionCtrl));
        var blast = Obj("Explosion", Prefabs);
        var explosion = blast.AddComponent<BlastExplosion>();
        blast.AddComponent<AudioSource>().clip = Sound("boom");
        explosion.renderersToColor = new Renderer[] { blast.AddComponent<SpriteRenderer>() };
        // Unity sends the clip's Die event to the Animator's object, the explosion's root.
        blast.AddComponent<Animator>().AddClip(Clip("Explode", 0.6f, false, (0.6f, "Die")));
        explosion.explosionHitBox = Circle(blast, "hitbox", 0, 0, 0.5f, "hitbox", "hurtbox");
        brainy.explosionPrefab = blast;
        return brainy;
    }

    /// <summary>Jose with his own move, action and sprite controllers, and the dialogue his level starts.</summary>
    public static JoseBossEntity BuildJose(Vector3 pos)
    {
        var jose = BuildEnemy<JoseBossEntity>("Jose", pos, Emotion.ANGER, null, typeof(JoseMoveCtrl), typeof(JoseActionCtrl), typeof(JoseSpriteCtrl));
        jose.gameObject.AddComponent<DialogueTrigger>().dialogue = new Dialogue_Scripts.Dialogue("Jose", new[] { "No..." });
        Sounds(jose.AudioCtrl, "hit");
        return jose;
    }

    /// <summary>
    /// The angel boss (HP 50) with its eye, which the ray starts from, and its ray template. It sees
    /// from afar: look cast 6, aggro box 8. Ellie must be the object named "Player" (BlastRay finds her so).
    /// </summary>
    public static AngelBossEntity BuildAngel(Vector3 pos, Emotion emotion)
    {
        var angel = BuildEnemy<AngelBossEntity>("Angel", pos, emotion, null, typeof(AngeleyeMoveCtrl), typeof(AngeleyeActionCtrl), typeof(AngeleyeSpriteCtrl));
        angel.gameObject.AddComponent<AreaInteraction>();
        ((BaseEnemyEntity.EnemyStats)angel.Stats).maxHP = angel.Stats.HP = 50;
        angel.transform.Find("lookcast").GetComponent<CircleCollider2D>().radius = 6;
        angel.transform.Find("aggrobox").GetComponent<CircleCollider2D>().radius = 8;
        Obj("AngelEye", angel.gameObject, 0, 1.5f);
        angel.projectilePrefab = BuildProjectile("AngelShot");
        var ray = Obj("BlastRay", Prefabs);
        var blast = ray.AddComponent<BlastRay>();
        ray.AddComponent<AudioSource>().clip = Sound("ray");
        blast.renderersToColor = new[] { ray.AddComponent<SpriteRenderer>() };
        blast.rayHitBox = Box(ray, "hitbox", 0.5f, 0, 1f, 0.4f, "hitbox", "hurtbox"); // along its x, from its start
        ((AngeleyeActionCtrl)angel.ActionCtrl).fireball = ray;
        ShootingClips(angel, "Angel");
        return angel;
    }

    /// <summary>
    /// The boss room's level manager (named "LevelManager", as the angel finds it) with its hidden
    /// groups: enemies, orbs of each emotion, HP and SP packs, and the door.
    /// </summary>
    public static BossLevelManager BuildBossRoom(AngelBossEntity angel)
    {
        var level = Obj("LevelManager").AddComponent<BossLevelManager>();
        level.player = Ellie.gameObject;
        level.boss = angel.gameObject;
        GameObject Group(string name, Action<GameObject> fill)
        {
            var g = Obj(name, level.gameObject, 0, -20);
            fill(g);
            g.SetActive(false);
            return g;
        }
        level.billEnemies = Group("Bills", g => BuildEnemy<BillEnemyEntity>("Bill", Vector3.zero, Emotion.JOY).transform.SetParent(g.transform, false));
        level.brainEnemies = Group("Brains", g => BuildBrainy(Vector3.zero, Emotion.SAD).transform.SetParent(g.transform, false));
        level.eyeballEnemies = Group("Eyeballs", g => BuildEyeball(Vector3.zero, Emotion.FEAR).transform.SetParent(g.transform, false));
        level.JoyOrbs = Group("JoyOrbs", g => BuildOrb("Orb", Vector3.zero, Emotion.JOY, g));
        level.AngerOrbs = Group("AngerOrbs", g => BuildOrb("Orb", Vector3.zero, Emotion.ANGER, g));
        level.SadOrbs = Group("SadOrbs", g => BuildOrb("Orb", Vector3.zero, Emotion.SAD, g));
        level.FearOrbs = Group("FearOrbs", g => BuildOrb("Orb", Vector3.zero, Emotion.FEAR, g));
        level.HPPacks = Group("HPPacks", g => BuildPack<HPPackInteractableObject>("HP", Vector3.zero, 25, Color.red, g));
        level.SPPacks = Group("SPPacks", g => BuildPack<SPPackInteractableObject>("SP", Vector3.zero, 25, Color.green, g));
        level.door = BuildDoor(new Vector3(0, 10, 0)).gameObject;
        return level;
    }

    /// <summary>The patient wisp following Ellie: its body, move controller and tinted sprite.</summary>
    public static PatientWispEntity BuildWisp(Vector3 pos, Emotion emotion)
    {
        var go = Obj("Wisp", null, pos.x, pos.y);
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        var wisp = go.AddComponent<PatientWispEntity>();
        wisp.CurrentEmotion = emotion;
        wisp.CollisionCtrl = go.AddComponent<CollisionCtrl>();
        var move = go.AddComponent<WispMoveCtrl>();
        move.playerToFollow = Ellie.gameObject;
        move.movementSpeed = 2f;
        var sprite = Obj("sprite", go);
        var spriteCtrl = sprite.AddComponent<WispSpriteCtrl>();
        spriteCtrl.spriteRendererToColor = sprite.AddComponent<SpriteRenderer>();
        spriteCtrl.animator = sprite.AddComponent<Animator>();
        spriteCtrl.animator.AddClip(Clip("Wisp-IDLE-BR", 1f, true));
        spriteCtrl.animationStates.items.Add(new BaseSpriteCtrl.AnimState { actionState = "IDLE", isDirectional = true, loop = true, animations = new[] { "Wisp-IDLE" } });
        spriteCtrl.colorPalettes = Palettes;
        wisp.MoveCtrl = move;
        wisp.SpriteCtrl = spriteCtrl;
        move.entity = spriteCtrl.entity = wisp;
        return wisp;
    }
}
