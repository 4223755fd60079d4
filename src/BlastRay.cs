/*
 * A short-lived ray that starts 1.5 units below the object named "AngelEye", aims at the object
 * named "Player", grows wider each frame and damages any damageable whose hurtbox it enters. Start
 * places and rotates it, hooks OnAtkEnter to the hitbox's collision-enter event, plays the sound
 * and schedules Die after lifeTime. Hits go from OnAtkEnter to TryAttack, and a hit that lands
 * spawns a "pow" effect tinted by the emotion. Die keeps growing the ray while it fades, then
 * destroys the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameObjectExt;
using EntitiesNS;
using SignalBusNS;

public class BlastRay : MonoBehaviour, IAttacker, ILiving
{
    public SignalBus signalBus = new SignalBus();

    public AudioSource blastAudio;

    public GameObject target;

    protected EmotionNS.Emotion oldEmotion;

    public EmotionNS.Emotion emotion;

    public float atkPower = 30f;
    public float knockBackPower = 4f;
    public float knockBackTime = 0.5f;
    public float lifeTime = 3f;

    /// <summary>
    /// Growth per second of the scale: x by spread and y by a quarter of it. With 1, x grows about
    /// 1 and y about 0.25 each second, whatever the frame rate.
    /// </summary>
    public float spread = 1f;

    /// <summary>
    /// Normalized in OnAtkEnter as the damage and push direction. A zero vector stays zero after
    /// normalizing.
    /// </summary>
    public Vector2 rotation = Vector2.zero;

    public Collider2D rayHitBox;

    public SpriteRenderer[] renderersToColor = new SpriteRenderer[] { };

    public Color emoColor = Color.white;

    private Animator animator;

    public Collider2D HitBox => rayHitBox;

    /// <summary>
    /// A new one-element array on every access.
    /// </summary>
    public Collider2D[] HitBoxes => new Collider2D[] { rayHitBox };
    public bool isDead = false;

    public struct Signals
    {
        public const string RayFinish = "rayFinish";
    }

    public virtual void Start()
    {
        target = GameObject.Find("Player");
        GameObject angelEye = GameObject.Find("AngelEye");
        transform.position = angelEye.transform.position;
        float adjustedY = (float)(transform.position.y - 1.5);
        transform.position = new Vector3(transform.position.x, adjustedY, transform.position.z);
        // LookRotation with Vector3.forward as forward points local up at the target. The 90
        // degree turn about z then points local +x at it.
        transform.rotation  = Quaternion.LookRotation(Vector3.forward, (target.transform.position - transform.position)).normalized;
        transform.Rotate(new Vector3(0f, 0f, 90f));
        animator = GetComponentInChildren<Animator>();
        // Falls back to the first child AudioSource when none is assigned.
        if(blastAudio == null)
        {
            blastAudio = GetComponentInChildren<AudioSource>();
        }
        // Without a ColliderLayerComp on the hitbox, OnAtkEnter is never hooked up and the ray
        // deals no damage.
        rayHitBox.GetComponent<ColliderLayerComp>()?.OnDetectCollisionEnter(OnAtkEnter);
        blastAudio.PlayOneShot(blastAudio.clip);
        GameManager.Timer.SetTimeout(() =>
        {
            // Die guards with isDead, so this timeout does nothing harmful if the ray already
            // died.
            Die();
        }, lifeTime);

        InitializeVisibilityHandlers();
    }

    // Update is called once per frame
    public virtual void Update()
    {
        UpdateColor();
        UpdateSpread();
    }

    public virtual bool Die()
    {
        if (isDead) { return false; }
        isDead = true;
        SpriteRenderer[] sprRenderers = renderersToColor;

        // Stores each sprite's alpha at death so the fade scales from it. An alpha of 0.8 at t 0.5
        // becomes 0.4.
        var alphas = new Dictionary<SpriteRenderer, float>();
        foreach (var sr in sprRenderers)
        {
            Color color = sr.color;
            alphas[sr] = sr.color.a;
        }
        GameManager.Timer.SetTimeout(()=> {
            gameObject.SetActive(false);
            Destroy(gameObject);
        }, (t) => {
            // Growth continues here at the same rate, because UpdateSpread stops once isDead is
            // set.
            Vector3 scale = transform.localScale;
            scale.x += spread * Time.deltaTime;
            scale.y += (spread / 4 )* Time.deltaTime;
            transform.localScale = scale;
            foreach (var sr in sprRenderers)
            {
                if (sr)
                {
                    Color color = sr.color;
                    color.a = alphas[sr] * (1f - t);
                    sr.color = color;
                }
            }
        }, 0.5f);

        return true;
    }

    public void UpdateSpread()
    {
        if (isDead) { return; }

        Vector3 scale = transform.localScale;
        scale.x += spread * Time.deltaTime;
        scale.y += (spread / 4) * Time.deltaTime;
        transform.localScale = scale;
    }
    public void UpdateColor()
    {
        if (isDead) { return; }

        // As in BlastProjectile, an emotion equal to the enum default at start gives no tint until
        // it changes.
        if (oldEmotion == this.emotion) { return; }

        oldEmotion = this.emotion;

        int emoIdx = GameManager.GetEmotionIndex(this.emotion);
        emoColor = GameManager.ColorPalettes.palettes[0][emoIdx];

        foreach (SpriteRenderer rn in renderersToColor)
        {
            
            if (rn)
            {
                rn.color = emoColor;
            }
        }
    }


    protected virtual void OnAtkEnter(Collider2D coll)
    {
        if (isDead) { return; }
        ColliderLayerComp clc = coll.GetComponent<ColliderLayerComp>();
       
        // The damageable is searched up the collider's ancestors. The entered collider must be one
        // of that target's hurtboxes, so its other colliders are ignored.
        IDamageable target = coll.GetComponentInAncestors<IDamageable>();
        if (target != null)
        {
            bool isHurtbox = false;

            foreach (Collider2D hurtBox in target.HurtBoxes)
            {
                if (coll == hurtBox)
                {
                    isHurtbox = true;
                }
            }

            if (!isHurtbox)
            {
                return;
            }

            Vector2 atkDir = rotation.normalized;
            if (TryAttack(target, atkPower, atkDir))
            {
                // The VFXManager is searched on every hit. If none exists nothing spawns. The
                // effect gets a random rotation.
                var vfxMan = UnityEngine.Object.FindAnyObjectByType(typeof(VFXManager)) as VFXManager;
                int emoIdx = GameManager.GetEmotionIndex(emotion);
                var vfxColor = GameManager.ColorPalettes.palettes[0][emoIdx];
                vfxMan?.SpawnVFX("pow", target.HurtBox.transform.position, UnityEngine.Random.Range(0f, 360f), vfxColor);
            }
        }
    }
    protected virtual void InitializeVisibilityHandlers()
    {

        VisibilityHandler[] handlers = GetComponentsInChildren<VisibilityHandler>();
        foreach (VisibilityHandler vh in handlers)
        {
            List<MonoBehaviour> toHandle = vh.componentsToHandle;

            vh.DisableComponents();
        }
    }

    public bool TryAttack(EntitiesNS.IDamageable target, float dmg, Vector2 dir)
    {
        if (!HitBox.IsTouching(target.HurtBox)) { return false; }

        bool atkResult = target.TakeDamage(this, dmg, dir);

        if (!atkResult)
        {
            Debug.Log("Attack was blocked");
        }

        // Unlike BlastProjectile, emotion and knockback are applied only when the target accepted
        // the damage.
        if (atkResult)
        {
            
            if (target is IEmotional emoTarget)
            {
                emoTarget.GainEmotion(emotion, 0.334f);
            }

            if (target is IPushable pushable)
            {
                pushable.TryPush(dir, knockBackPower, knockBackTime);
            }
        }

        return atkResult;
    }

    public bool IsDead()
    {
        return isDead;
    }
}
