/*
 * The player character's entity, which ties the base character contract to its controllers, a
 * string-keyed action state machine, layer-named colliders and emotion-driven combat. Start links
 * stats to this entity, builds the state graph, links the controllers and subscribes to emotion
 * changes so sounds and camera filters follow the current emotion. An incoming hit passes from the
 * attacker's TryAttack into TakeDamage, which may guard while blocking, compares emotions, and
 * then calls Hurt, DoHurt and possibly Die. Timed effects are scheduled on a TimerManager
 * component, such as hurt recovery, the invulnerability fade, pushes and the expiry of blocked
 * colliders. Each physics step regenerates SP/HP and decays emotion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class EllieEntity : EntitiesNS.CharacterEntity
{

   /// <summary>
   /// Captured in Start so Die can reload the scene that was active when this entity started.
   /// </summary>
   private string sceneName;
   /// <summary>
   /// Each AudioSource is kept so that replaying the same kind of sound first stops the previous
   /// clip instead of layering them.
   /// </summary>
   private AudioSource changeAudio;
   private AudioSource hurtAudio;
   private AudioSource deathAudio;
   /// <summary>
   /// Looks up the TimerManager on every access and adds one on first use if none exists, so later
   /// accesses return that same component.
   /// </summary>
   public TimerManager Timer
   {
      get
      {
         var timer = GetComponent<TimerManager>();
         if (!timer)
         {
            timer = gameObject.AddComponent<TimerManager>();
         }
         return timer;
      }

   }
   public override EmotionNS.EmotionModel EmotionModel { get => emotionModel; }
   public override EmotionNS.Emotion CurrentEmotion { 
      get => emotionModel.CurrentEmotion; 
      set => emotionModel.CurrentEmotion = value;
   }
   public override Collider2D HitBox
   {
      get
      {
         // The `as` cast yields null when ActionCtrl is not an EllieActionCtrl, and then no attack
         // hit box is reported.
         var actionCtrl = ActionCtrl as EllieActionCtrl;
         if (!actionCtrl)
         {
            return null;
         }
         return actionCtrl.attackHitBox;
      }
   }
   /// <summary>
   /// Each access builds a new array from the colliders CollisionCtrl reports for the named layer;
   /// the "hurtbox", "touchbox", "movebox" and "guardbox" properties below follow the same pattern.
   /// </summary>
   public override Collider2D[] HitBoxes => CollisionCtrl.GetCollidersWithLayer("hitbox").ToArray();
   public override Collider2D[] HurtBoxes => CollisionCtrl.GetCollidersWithLayer("hurtbox").ToArray();
   public override Collider2D HurtBox
   {
      get
      {
         // Queries the hurtbox layer twice, once for the length and once for the element; null
         // when none exist.
         if (HurtBoxes.Length > 0)
         {
            return HurtBoxes[0];
         }
         return null;
      }
   }
   public override Collider2D TriggerBox { 
      get
      {
         if(TriggerBoxes.Length > 0)
         {
            return TriggerBoxes[0];
         }
         return null;
      }
   }
   public override Collider2D[] TriggerBoxes { 
      get
      {
         return CollisionCtrl.GetCollidersWithLayer("touchbox").ToArray();
      }
   }
   public override Collider2D[] MoveColliders =>CollisionCtrl.GetCollidersWithLayer("movebox").ToArray();
   public override Collider2D MoveCollider
   {
      get
      {
         if (MoveColliders.Length > 0)
         {
            return MoveColliders[0];
         }
         return null;
      }
   }
   public override Rigidbody2D KinematicBody 
   {
      get
      {
         // Fetched on every access rather than cached, so Depth always acts on the current
         // Rigidbody2D's transform.
         return GetComponent<Rigidbody2D>();
      }

   }
   public override Vector2 MotionDirection { 
      get
      {
         // Motion direction, facing direction and speed are stored on MoveCtrl; these properties
         // only forward to it.
         return MoveCtrl.motionDir;
      }
      set
      {
         MoveCtrl.motionDir = value;
      }
   }

   public override Vector2 FacingDirection { 
      get
      {
         return MoveCtrl.facingDir;
      }
      set
      {
         MoveCtrl.facingDir = value;
      }
   }
   public override float MoveSpeed { 
      get
      {
         return MoveCtrl.movementSpeed;
      }
      set
      {
         MoveCtrl.movementSpeed = value;
      }
   }
   public override float Depth { 
      get
      {
         // Depth is the transform's z coordinate; the setter rewrites only z and keeps x and y.
         return KinematicBody.transform.position.z;
      }
      set
      {
         var pos = KinematicBody.transform.position;
         pos.z = value;
         KinematicBody.transform.position = pos;
      }
   }
   public override Collider2D GuardBox { 
      get
      {
         if (GuardBoxes.Length > 0)
         {
            return GuardBoxes[0];
         }
         return null;
      }
   }
   public override Collider2D[] GuardBoxes
   {
      get
      {
         return CollisionCtrl.GetCollidersWithLayer("guardbox").ToArray();
      }
   }
   public override EntitiesNS.BaseStats Stats { get => stats; }
   /// <summary>
   /// Used by TakeDamage: with the default 1.5, a 20-point hit becomes 30 damage when the emotion
   /// comparison favours the attacker, or a 30-point heal when it favours this entity.
   /// </summary>
   public float hurtEmotionMultiplier = 1.5f;
   public float healEmotionMultiplier = 1.5f;
   [SerializeField]
   protected EllieStats stats = new(null);

   public struct Signals
   {
      /// <summary>
      /// Die emits this signal with the value true.
      /// </summary>
      public const string EllieDied = "playerDied";
      public const string StateChange = "stateChange";
   }
   /// <summary>
   /// Member names double as state keys via ToString, so renaming one changes the key that
   /// actionState, IsHurting and IsDead use.
   /// </summary>
   public enum State
   {
      IDLE,
      INTERACT,
      ACT,
      RUN,
      ATTACK,
      ATTACK2,
      ATTACK3,
      POSTATTACK,
      BLOCK,
      PREDASH,
      DASH,
      POSTDASH,
      RANGE,
      BREATHE,
      HURT,
      DEAD,
   }
   /// <summary>
   /// Attacker hit colliders that were blocked recently. While one is listed, its hits keep
   /// counting as guarded until its timeout in TryGuard removes it.
   /// </summary>
   private List<Collider2D> blockedCache = new();
   
   [Serializable]
   public class EllieStats : EntitiesNS.BaseStats
   {
      public EntitiesNS.IEmotional entity;
      public override float MAX_HP { get => maxHP; set => maxHP = value; }
      public override float MAX_SP { get => maxSP; set => maxSP = value; }
      /// <summary>
      /// Serialized backing fields for MAX_HP and MAX_SP.
      /// </summary>
      public float maxHP = 100;
      public float maxSP = 100;

      public float SP_USE = 25;

      public override EmotionNS.Emotion CurrentEmotion
      {
         get
         {
            return entity.EmotionModel.CurrentEmotion;
         }
      }
      public override float EmotionAmount
      {
         get
         {
            return entity.EmotionModel.amount;
         }
      }
      /// <summary>
      /// Field initializers run before this body, so HP and SP start at the initial maxHP and maxSP
      /// of 100.
      /// </summary>
      public EllieStats(EntitiesNS.IEmotional ent = null)
      {
         entity = ent;
         HP = maxHP;
         SP = maxSP;
      }
   }
   protected virtual void Start()
   {
      // Must come first so the stats' emotion properties resolve through this entity.
      stats.entity = this;
      sceneName = SceneManager.GetActiveScene().name;
      InitializeStates();
      InitializeControllers();
      InitializeVisibilityHandlers();
      // Two handlers subscribe to the same EmotionChange name: one plays the change sound, the
      // other takes a payload to swap camera filters.
      emotionModel.signalBus.On(EmotionNS.EmotionModel.Signals.EmotionChange, ()=>{
         DoEmotionChange();
      })
      .On<Dictionary<string, EmotionNS.Emotion>>(EmotionNS.EmotionModel.Signals.EmotionChange, (data) => 
      {
         // The payload must hold "old" and "new" keys; the dictionary indexer throws
         // KeyNotFoundException if either is missing.
         var oldEmotion = data["old"];
         var newEmotion = data["new"];
         // The old emotion's filter is closed before the new one is added. Emotions outside these
         // four neither close nor add a filter.
         switch (oldEmotion)
         {
            case EmotionNS.Emotion.JOY:
               GameManager.Camera.CloseCameraFilter("joy");
            break;
            case EmotionNS.Emotion.ANGER:
               GameManager.Camera.CloseCameraFilter("anger");
            break;
            case EmotionNS.Emotion.SAD:
               GameManager.Camera.CloseCameraFilter("sad");
            break;
            case EmotionNS.Emotion.FEAR:
               GameManager.Camera.CloseCameraFilter("fear");
            break;
         }
         switch (newEmotion)
         {
            case EmotionNS.Emotion.JOY:
               GameManager.Camera.AddCameraFilter("joy");
            break;
            case EmotionNS.Emotion.ANGER:
               GameManager.Camera.AddCameraFilter("anger");
            break;
            case EmotionNS.Emotion.SAD:
               GameManager.Camera.AddCameraFilter("sad");
            break;
            case EmotionNS.Emotion.FEAR:
               GameManager.Camera.AddCameraFilter("fear");
            break;
         }
      });
   }
   /// <summary>
   /// Gives each present controller a back-reference to this entity; a missing controller is
   /// skipped.
   /// </summary>
   protected override void InitializeControllers()
   {
        if (MoveCtrl)
            MoveCtrl.entity = this;
        if (SpriteCtrl)
            SpriteCtrl.entity = this;
        if (CanvasCtrl)
            CanvasCtrl.entity = this;
        if (ActionCtrl)
            ActionCtrl.entity = this;
        if (AudioCtrl)
            AudioCtrl.entity = this;
        if (InputCtrl)
            InputCtrl.entity = this;
   }

   protected override void InitializeStates()
   {
      // Creates one state per State name, then adds edges. The single-to-many calls connect one
      // source to several targets, and the many-to-one calls connect several sources to one
      // target. Die and DoHurt check CanSwitchTo, so these edges decide where death or hurt can
      // begin.
      actionState.CreateStates(System.Enum.GetNames(typeof(State)));
      actionState.ConnectStates(State.IDLE.ToString(),
      new State[] {
         State.ATTACK,
         State.BLOCK,
         State.RANGE,
         State.PREDASH,
         State.RUN,
         State.ACT,
         State.INTERACT,
         State.BREATHE,
         State.HURT,
         State.DEAD,
      }.Select(st => st.ToString()).ToArray()
      );
      // Every combat and movement state can drop into HURT. ACT, HURT and DEAD are not among the
      // sources.
      actionState.ConnectStates(new State[] {
         State.IDLE,
         State.RUN,
         State.ATTACK,
         State.ATTACK2,
         State.ATTACK3,
         State.POSTATTACK,
         State.BLOCK,
         State.RANGE,
         State.PREDASH,
         State.DASH,
         State.POSTDASH,
         State.INTERACT,
         State.BREATHE
      }.Select(st => st.ToString()).ToArray(),State.HURT.ToString()
      );
      // In this graph DEAD is connected only from IDLE and HURT. A lethal hit therefore reaches
      // DEAD through the HURT state that DoHurt entered first.
      actionState.ConnectStates(State.HURT.ToString(),
      new State[]
      {
         State.IDLE,
         State.DEAD
      }.Select(st => st.ToString()).ToArray()
      );
      actionState.ConnectStates(State.RUN.ToString(),
      new State[] {
         State.IDLE,
         State.PREDASH,
         State.ATTACK,
         State.BLOCK,
         State.INTERACT,
         State.RANGE,
      }.Select(st => st.ToString()).ToArray()
      );
      actionState.ConnectStates(State.PREDASH.ToString(),
      new State[] {
         State.IDLE,
         State.DASH,
         State.RUN,
         State.INTERACT,
      }.Select(st => st.ToString()).ToArray()
      );
      actionState.ConnectStates(State.DASH.ToString(),
      new State[] {
         State.IDLE,
         State.POSTDASH,
         State.RUN
      }.Select(st => st.ToString()).ToArray()
      );
      actionState.ConnectStates(State.POSTDASH.ToString(),
      new State[] {
         State.IDLE,
         State.RUN
      }.Select(st => st.ToString()).ToArray()
      );
      // The combo runs ATTACK → POSTATTACK → ATTACK2 → POSTATTACK → ATTACK3 → POSTATTACK. ATTACK3
      // leaves only through POSTATTACK, besides HURT.
      actionState.ConnectStates(State.ATTACK.ToString(),
      new State[] {
         State.RUN,
         State.POSTATTACK,
      }.Select(st => st.ToString()).ToArray()
      );
      actionState.ConnectStates(State.ATTACK2.ToString(),
      new State[] {
         State.RUN,
         State.POSTATTACK,
      }.Select(st => st.ToString()).ToArray()
      );
      actionState.ConnectStates(State.ATTACK3.ToString(),
      new State[] {
         State.POSTATTACK,
      }.Select(st => st.ToString()).ToArray()
      );
      actionState.ConnectStates(State.POSTATTACK.ToString(),
      new State[] {
         State.ATTACK2,
         State.ATTACK3,
         State.IDLE,
         State.RUN,
         State.INTERACT,
      }.Select(st => st.ToString()).ToArray()
      );
      actionState.ConnectStates(State.BLOCK.ToString(),
      new State[] {
         State.IDLE,
         State.INTERACT,
      }.Select(st => st.ToString()).ToArray()
      );
      actionState.ConnectStates(State.RANGE.ToString(),
      new State[] {
         State.IDLE,
         State.INTERACT,
      }.Select(st => st.ToString()).ToArray()
      );
      actionState.ConnectStates(State.BREATHE.ToString(),
      new State[] {
         State.IDLE,
      }.Select(st => st.ToString()).ToArray()
      );
      actionState.ConnectStates(State.INTERACT.ToString(),
      new State[] {
         State.IDLE,
         State.ACT,
      }.Select(st => st.ToString()).ToArray()
      );
      actionState.ConnectStates(State.ACT.ToString(),
      new State[] {
         State.IDLE,
      }.Select(st => st.ToString()).ToArray()
      );
      // Every state except ATTACK3, including DEAD and ACT itself, gains an edge to ACT for
      // cutscenes.
      actionState.ConnectStates(
            new State[] {
               State.IDLE,
               State.RUN,
               State.ATTACK,
               State.ATTACK2,
               State.POSTATTACK,
               State.BLOCK,
               State.RANGE,
               State.PREDASH,
               State.DASH,
               State.POSTDASH,
               State.ACT,
               State.INTERACT,
               State.BREATHE,
               State.HURT,
               State.DEAD,
            }.Select(st => st.ToString()).ToArray(),State.ACT.ToString()
      );
      // These handlers call SwitchToState directly, with no CanSwitchTo check, to enter ACT at
      // cutscene start and return to IDLE at the end.
      GameManager.SignalBus.On(GameManager.Signals.EnterCutScene, ()=>{
         actionState.SwitchToState(State.ACT.ToString());
      });
      GameManager.SignalBus.On(GameManager.Signals.ExitCutScene, ()=>{
         actionState.SwitchToState(State.IDLE.ToString());
      });
   }

   protected virtual void Update()
   {

   }
   protected virtual void FixedUpdate()
   {
      // Runs once per physics step, so the rates in RegenerateStats are scaled by
      // Time.fixedDeltaTime.
      RegenerateStats();
   }

   protected virtual void RegenerateStats()
   {
      // Regeneration and emotion decay both stop while paused, during a cutscene or while in HURT.
      if(GameManager.PlayState.isPaused)
      {
         return;
      }
      if(GameManager.PlayState.isCutscene)
      {
         return;
      }
      var deltaTime = Time.fixedDeltaTime;
      if (IsHurting())
      {
         return;
      }
      // Under JOY and SAD SP refills at a rate scaled by DEF*2; with SP_REGEN 5 and DEF 1.5 that
      // is 15 SP per second. Other emotions use the base SP rate, and HP only regenerates under
      // SAD, at the same scaled rate.
      switch (CurrentEmotion)
      {
         case EmotionNS.Emotion.JOY:
            if (stats.SP < stats.maxSP)
            {
               stats.SP += stats.SP_REGEN * stats.DEF*2 * deltaTime;
            }
         break;
         case EmotionNS.Emotion.SAD:
            if (stats.SP < stats.maxSP)
            {
               stats.SP += stats.SP_REGEN * stats.DEF*2 * deltaTime;
            }
            if (stats.HP < stats.maxHP)
            {
               stats.HP += stats.HP_REGEN * stats.DEF*2 * deltaTime;
            }
         break;
         default:
            if (stats.SP < stats.maxSP)
            {
               stats.SP += stats.SP_REGEN * deltaTime;
            }
         break;
      }
      // Decay runs whatever the emotion; for example an EMO_RATE of 2 at a 0.02 s step asks
      // LoseEmotion for 0.04, which may still refuse it.
      if(emotionModel.amount > 0)
      {
         LoseEmotion(stats.EMO_RATE * deltaTime);
      }
   }
   /// <summary>
   /// Adds straight to the model's amount (a negative amt lowers it), refused in HURT or DEAD.
   /// </summary>
   public override bool AdjustEmotion(float amt)
   {
      if (actionState.isCurrentState(State.HURT.ToString()) || actionState.isCurrentState(State.DEAD.ToString()))
      {
         return false;
      }
      emotionModel.amount += amt;
      return true;
   }
   public override void DoEmotionChange()
   {
      // Stops a still-playing change sound so fast emotion switches restart the clip rather than
      // stack it.
      if (changeAudio)
      {
         AudioCtrl.StopAudio(changeAudio);
      }
      changeAudio = AudioCtrl.PlayAudio("emotionChange",-1,false);
      changeAudio.loop = false;
   }
   /// <summary>
   /// Blocked only when dead, unlike AdjustEmotion and LoseEmotion, which also refuse during HURT.
   /// </summary>
   public override bool GainEmotion(EmotionNS.Emotion emotion, float amt)
   {
      if (IsDead())
      {
         return false;
      }
      emotionModel.GainEmotion(emotion, amt);
      return true;
   }
   /// <summary>
   /// Emotion does not decay when the "emotionsInfinite" pref is "yes", or when the current
   /// emotion's "Unlocked" pref is 1. It also does not decay during HURT or DEAD.
   /// </summary>
   public override bool LoseEmotion(float amt)
   {
      if (PlayerPrefs.HasKey("emotionsInfinite") && PlayerPrefs.GetString("emotionsInfinite")=="yes")
      {
         return false;
      }
      // Matches the lowercased enum name. Any emotion other than these four skips the unlock check
      // and goes on to the state check.
      switch (CurrentEmotion.ToString().ToLower())
      {
         case "joy":
            if ((PlayerPrefs.HasKey("joyUnlocked") && PlayerPrefs.GetInt("joyUnlocked") == 1))
            {
               return false;
            }
            break;
         case "anger":
            if ((PlayerPrefs.HasKey("angerUnlocked") && PlayerPrefs.GetInt("angerUnlocked") == 1))
            {
               return false;
            }
            break;
         case "fear":
            if ((PlayerPrefs.HasKey("fearUnlocked") && PlayerPrefs.GetInt("fearUnlocked") == 1))
            {
               return false;
            }
            break;
         case "sad":
            if ((PlayerPrefs.HasKey("sadUnlocked") && PlayerPrefs.GetInt("sadUnlocked") == 1))
            {
               return false;
            }
            break;
      }
      if (actionState.isCurrentState(State.HURT.ToString()) || actionState.isCurrentState(State.DEAD.ToString()))
      {
         return false;
      }
      emotionModel.LoseEmotion(amt);
      return true;
   }

   public override bool Die()
   {
      // Only states with an edge to DEAD can die. Returning false leaves the signal, filter, sound
      // and reload untouched.
      if (!actionState.CanSwitchTo(State.DEAD.ToString()))
      {
         return false;
      }
      actionState.SwitchToState(State.DEAD.ToString());
      signalBus.Emit(Signals.EllieDied, true);
      GameManager.Camera.AddCameraFilter("fade");
      DoDie();
      // Scheduled on the game manager's timer rather than this entity's, and reloads the scene
      // captured in Start after a delay of 2.
      GameManager.Timer.SetTimeout(()=>{
         SceneManager.LoadScene(sceneName);
      }, 2);
      return true;
   }

   public override void DoAttack()
   {

   }

   public override void DoDestroy()
   {

   }

   public override void DoDie()
   {
      if (deathAudio)
      {
         AudioCtrl.StopAudio(deathAudio);
      }
      deathAudio = AudioCtrl.PlayAudio("die");
      deathAudio.loop = false;
   }

   public override void DoHeal()
   {
      // Skipped silently when no VFXManager exists; the effect spawns at the first hurt box.
      FindAnyObjectByType<VFXManager>()?.SpawnVFX("heal", HurtBox.transform.position);
   }

   /// <summary>
   /// Sequence: hide the hurt box, enter HURT, play the hurt sound and add the hurt filter. After
   /// hurtTime it returns to IDLE, fades the sound over 0.8, closes the filter, disables entity
   /// collision and dims the sprites. After a further postHurtTime it restores everything. Hits
   /// cannot land for hurtTime + postHurtTime.
   /// </summary>
   public override void DoHurt()
   {
      if (!actionState.CanSwitchTo(State.HURT.ToString()))
      {
         return;
      }
      // Both the collider and its GameObject are turned off, so TryAttack sees no touching hurt
      // box during recovery.
      HurtBox.enabled = false;
      HurtBox.gameObject.SetActive(false);
      var actionCtrl = ActionCtrl as EllieActionCtrl;
      actionState.SwitchToState(State.HURT.ToString());
      if (hurtAudio)
      {
         AudioCtrl.StopAudio(hurtAudio);
      }
      hurtAudio = AudioCtrl.PlayAudio("hurt");
      hurtAudio.loop = false;
      GameManager.Camera.AddCameraFilter("hurt");
      Timer?.SetTimeout(()=>{
         actionState.SwitchToState(State.IDLE.ToString());
         var animCtrl = GetComponent<Animator>();
         ColliderLayerComp moveComp = MoveCollider.GetComponent<ColliderLayerComp>();
         moveComp.DisableCollisionForTarget("entity");
         SpriteRenderer[] sprRenderers = SpriteCtrl.GetComponentsInChildren<SpriteRenderer>();
         // Original alphas are stored per renderer so they can be restored exactly. For example,
         // alpha 1 with hurtFadeAlpha 0.5 shows 0.5, then returns to 1. Only renderers found at
         // this moment are dimmed and restored.
         var alphas = new Dictionary<SpriteRenderer, float>();
         var alphaMult = actionCtrl.hurtFadeAlpha;
         // The captured volume is scaled by (1 - t), so a progress value of 0.5 plays at half the
         // starting volume until the clip is stopped.
         var volume = hurtAudio.volume;
         Timer.SetTimeout(()=>{
            AudioCtrl.StopAudio(hurtAudio);
         },(t)=>{
            hurtAudio.volume = volume*(1-t);
         },0.8f);
         GameManager.Camera.CloseCameraFilter("hurt");
         foreach (SpriteRenderer spriteRenderer in sprRenderers)
         {
            Color color = spriteRenderer.color;
            alphas[spriteRenderer] = spriteRenderer.color.a;
            color.a *= alphaMult;
            spriteRenderer.color = color;
         }
         Timer?.SetTimeout(()=>{
            HurtBox.enabled = true;
            HurtBox.gameObject.SetActive(true);
            moveComp.EnableCollisionForTarget("entity");
            foreach (SpriteRenderer spriteRenderer in sprRenderers)
            {
               Color color = spriteRenderer.color;
               color.a = alphas[spriteRenderer];
               spriteRenderer.color = color;
            }
         },actionCtrl.postHurtTime); 
      },actionCtrl.hurtTime); 
   }

   public override bool Heal(float amt)
   {
      if (Stats == null)
      {
         return false;
      }
      // Refused when HP is already at or above maxHP; otherwise the full amount is added and the
      // heal effect plays.
      if (Stats.HP >= stats.maxHP)
      {
         return false;
      }
      Stats.HP += amt;
      DoHeal();
      return true;
   }

   public override bool Hurt(float amt)
   {
      // The "hpUse" pref set to "no" turns off all damage to this entity.
      if (PlayerPrefs.HasKey("hpUse")&& PlayerPrefs.GetString("hpUse")=="no")
      {
         return false;
      }
      if (IsHurting()|| IsDead())
      {
         return false;
      }
      if (Stats == null)
      {
         return false;
      }
      if (Stats.HP <= 0)
      {
         return false;
      }
      // HP is reduced and DoHurt enters HURT before the death check. For example, HP 10 hit for 15
      // becomes -5, goes to HURT, and then Die switches HURT → DEAD.
      Stats.HP -= amt;
      DoHurt();
      if (Stats.HP <= 0)
      {
         Die();
      }
      return true;
   }

   public override bool IsHurting()
   {
      // Uses literal keys that must match the State.HURT and State.DEAD names.
      return actionState.isCurrentState("HURT");
   }

   public override bool IsDead()
   {
      return actionState.isCurrentState("DEAD");
   }

   public override bool TakeDamage(EntitiesNS.IAttacker attacker, float amt, Vector2 dir)
   {
      if (IsHurting() || IsDead())
      {
         return false;
      }
      // A successful guard absorbs the hit; TakeDamage then returns false and no HP is lost.
      if (actionState.isCurrentState(State.BLOCK.ToString()))
      {
         if (TryGuard(attacker, amt, dir))
         {
            return false;
         }
      }
      if(attacker is EntitiesNS.IHasStats hasStats)
      {
         var attackerEmotion = hasStats.CurrentEmotion;
         // A positive result amplifies damage, a negative one heals this entity by the same
         // multiplied amount and reports no damage, and zero falls through to plain damage.
         // Attackers without stats always take the plain path.
         var result = EmotionNS.EmotionModel.CompareEmotion(CurrentEmotion, attackerEmotion);
         if(result > 0)
         {
            var hurt = Hurt(amt*hurtEmotionMultiplier);
            if (hurt)
            {
               // Turns to face the attacker, opposite the incoming direction.
               FacingDirection = -dir;
            }
            return hurt;
         }
         else if (result < 0)
         {
            Heal(amt*healEmotionMultiplier);
            return false;
         }
      }
      var damaged = Hurt(amt);
      if (damaged)
      {
         FacingDirection = -dir;
      }
      return damaged;
   }

   public override bool TryAttack(EntitiesNS.IDamageable target, float dmg, Vector2 dir)
   {
      var hit = false;
      // The hit counts only if one of the target's hurt boxes is touching this entity's attack hit
      // box; with no HitBox nothing can hit.
      foreach (var t in target.HurtBoxes)
      {
         if(t && HitBox && t.IsTouching(HitBox))
         {
            hit = true;
            break;
         }
      }
      if (!hit)
      {
         return false;
      }
      var damaged = target.TakeDamage(this, dmg, dir);
      if (!damaged)
      {
         return false;
      }
      // Knockback uses this entity's knockBackPower and knockBackTime, and applies only when the
      // target accepted the damage.
      if(target is EntitiesNS.IPushable pushable)
      {
         pushable.TryPush(dir, knockBackPower, knockBackTime);
      }
      return damaged;
   }

   public override void Do<T>(Action<T> action)
   {
      // Passes the first T found on this object or its children; the action receives null when
      // there is none.
      action.Invoke(gameObject.GetComponentInChildren<T>());
   }

   public override void DoInteract()
   {

   }

   public override void DoMove()
   {

   }

   public override void DoTouch()
   {

   }

   public override void Move(Vector2 motionDir)
   {
      // Move sets both motion and facing to the input, while TryMove leaves facing unchanged.
      MotionDirection = motionDir;
      FacingDirection = motionDir;
      DoMove();
      MoveCtrl.TryMove(motionDir, MoveSpeed);
   }

   public override bool TryElevate(float depth)
   {
      // Adds to the z coordinate through Depth and always reports success.
      Depth += depth;
      return true;
   }

   public override bool TryInteract(EntitiesNS.IInteractable interactable, Vector2 position)
   {
      // Success is decided by the interactable; DoInteract runs only when it accepts.
      var result =  interactable.InteractBy(this);
      if (result)
      {
         DoInteract();
      }
      return result;
   }

   public override bool TryMove(Vector2 motionDir, float speed)
   {
      DoMove();
      return MoveCtrl.TryMove(motionDir, speed);
   }

   public override bool TryTouch(EntitiesNS.ITouchable touchable, Vector2 position)
   {
      return touchable.TouchBy(this, position);
   }

   public override void DoGuard()
   {

   }
   /// <summary>
   /// While blocking with a guard box, each current guard collision is checked: an already cached
   /// collider counts as blocked at once, and a collider from the attacker's hit boxes asks
   /// TakeBlock. A successful block caches that collider for 1.5 × SPD × (actionTime +
   /// actionCoolDown) and pushes this entity along dir at speed amt for 1. For example, SPD 1, 0.3
   /// and 0.2 give 0.75.
   /// </summary>
   public override bool TryGuard(EntitiesNS.IAttacker attacker, float amt, Vector2 dir)
   {
      var guardBox = this.GuardBox;
      var actionCtrl = ActionCtrl as EllieActionCtrl;
      print(string.Format("GuardBox {0}", guardBox));
      if (actionState.isCurrentState(State.BLOCK.ToString()) && GuardBox)
      {
         // The guard box object is activated before its current collisions are read.
         guardBox.gameObject.SetActive(true);
         var colliders = guardBox.GetComponent<ColliderLayerComp>().GetCurrentCollisions(guardBox);
         var aHitBoxes = new List<Collider2D>(attacker.HitBoxes);
         foreach(var coll in colliders)
         {
            if (blockedCache.Contains(coll))
            {
               return true;
            }
            if (aHitBoxes.Contains(coll))
            {
               var blockCheck = actionCtrl.TakeBlock(amt);
               print(string.Format("blockCheck? {0}",blockCheck));
               var time = stats.SPD * (actionCtrl.actionTime + actionCtrl.actionCoolDown);
               if (blockCheck)
               {
                  blockedCache.Add(coll);
                  Timer.SetTimeout(()=>{
                     blockedCache.Remove(coll);
                  },time*1.5f);
                  TryPush(dir, amt, 1);
               }
               DoGuard();
               return blockCheck;
            }

         }
      }
      else if (blockedCache.Count > 0)
      {
         var aHitBoxes = new List<Collider2D>(attacker.HitBoxes);
         foreach (var coll in blockedCache)
         {
            if (aHitBoxes.Contains(coll))
            {
               return true;
            }
         }
      }
      return false;
   }
   public override void DoPush()
   {

   }
   /// <summary>
   /// Each progress tick moves along dir at a speed that falls from speed toward 0 (speed 10 at t
   /// 0.25 gives 7.5). The completion callback then moves once at full speed and calls DoPush.
   /// Always reports true.
   /// </summary>
   public override bool TryPush(Vector2 dir, float speed, float time)
   {
      Timer.SetTimeout(()=>{
         TryMove(dir,speed);
         DoPush();
      }, (t)=>{
         var x = Easing.Quadratic.In(t); 
         var push = Mathf.Lerp(0,speed,1-t);
         TryMove(dir,push);
      },time);
      return true;
   }
}
