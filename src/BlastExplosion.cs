/*
 * Manages an expanding blast that damages, tints and pushes whatever it hits. Start sets up the
 * blast's collision callbacks and plays its sound once. Each frame the blast updates its color and
 * scales itself up. When the hitbox touches a collider, OnAtkEnter finds the damageable owner and
 * passes it to TryAttack. TryAttack applies damage, emotion and push, then emits HitTarget on the
 * signal bus. Die only takes effect once: it hides the object, then destroys it after a timeout.
 */
using EmotionNS;
using EntitiesNS;
using GameObjectExt;
using SignalBusNS;
using UnityEngine;

public class BlastExplosion : MonoBehaviour, IAttacker, ILiving
{
    public SignalBus signalBus = new SignalBus();

    public AudioSource blastAudio;

    protected Emotion oldEmotion;
    public Emotion emotion;

    public float atkPower = 30;
    public float spreadSpeed = 3;
    public Color emoColor = Color.white;
    public Renderer[] renderersToColor = new Renderer[] { };

    public Collider2D explosionHitBox;

    Animator animator;

    public bool isDead = false;

    public virtual void Start()
    {
        animator = GetComponentInChildren<Animator>();
        // An AudioSource assigned in the inspector wins; otherwise the first one found among the
        // children is used.
        if (!blastAudio)
        {
            blastAudio = GetComponentInChildren<AudioSource>();
        }
        InitializeVisibilityHandlers();

        // OnAtkEnter is registered for both the enter and the per-step callbacks, so a target that
        // stays inside the blast is checked again on later steps.
        ColliderLayerComp atkColliderComp = explosionHitBox.gameObject.GetComponent<ColliderLayerComp>();
        atkColliderComp?.OnDetectCollisionEnter(OnAtkEnter);
        atkColliderComp?.OnDetectCollisionStep(OnAtkEnter);

        blastAudio.PlayOneShot(blastAudio.clip);
    }

    protected virtual void OnAtkEnter(Collider2D coll)
    {
        print($"collBoomed: {coll}");
        var atkComp = coll.GetComponent<ColliderLayerComp>();
        var target = coll.GetComponentInAncestors<IDamageable>();
        if (target != null)
        {
            // Only react when the collider is one of the target's declared hurt boxes; any other
            // collider on the same object is ignored.
            bool isFound = false;
            foreach(var hurtBox in target.HurtBoxes)
            {
                if (coll == hurtBox)
                    isFound = true;
            }
            if (!isFound)
                return;
            // The push direction points from the blast center to the hit collider. For example, a
            // collider at (2,0) with the blast at (0,0) gives (1,0).
            var dir = (Vector2)(coll.transform.position - transform.position).normalized;
            TryAttack(target, atkPower, dir);
        }
    }

    protected virtual void InitializeVisibilityHandlers()
    {
        foreach (var visHandler in gameObject.GetComponentsInChildren<VisibilityHandler>())
        {
            visHandler.DisableComponents();
        }
    }

    public virtual void Update()
    {
        UpdateColor();
        UpdateSpread();
    }

    public void UpdateSpread()
    {
        if (isDead)
            return;
        var localScale = transform.localScale;
        // With spreadSpeed 3 and a 0.02 s frame, x and y each grow by 0.06, so the growth rate
        // does not depend on frame rate.
        float delta = spreadSpeed * Time.deltaTime;
        var growth = new Vector3(delta, delta, 1);
        localScale += growth;
        transform.localScale = localScale;
    }

    public void UpdateColor()
    {
        if (isDead)
            return;
        // Recoloring only happens when the emotion has changed since the last applied one, so a
        // steady emotion costs nothing per frame.
        if (oldEmotion == emotion)
            return;
        oldEmotion = emotion;
        int emoIdx = GameManager.GetEmotionIndex(emotion);
        emoColor = GameManager.ColorPalettes.palettes[0][emoIdx];
        foreach (var renderer in renderersToColor)
        {
            if (!renderer)
                continue;
            // Null entries are skipped, and renderers that are not SpriteRenderers keep their
            // color.
            if (renderer is SpriteRenderer)
            {
                var rend = renderer as SpriteRenderer;
                rend.color = emoColor;
            }
        }
    }

    public Collider2D HitBox => explosionHitBox;

    public Collider2D[] HitBoxes => new Collider2D[] { explosionHitBox };

    public virtual bool Die()
    {
        if (isDead)
            return false;
        print("boomer");
        isDead = true;
        gameObject.SetActive(false);
        // The object is deactivated at once, so it stops acting, and is destroyed later through
        // the game timer.
        GameManager.Timer.SetTimeout(() =>
        {
            Destroy(gameObject);
        }, 1);
        return true;
    }

    public virtual bool TryAttack(IDamageable target, float dmg, Vector2 dir)
    {
        // Any of the target's hurt boxes counts, not only its main one.
        if (!System.Array.Exists(target.HurtBoxes, HitBox.IsTouching))
            return false;
        // Emotion gain, push and the HitTarget signal only follow when TakeDamage reports success.
        bool success = target.TakeDamage(this, dmg, dir);
        if (success)
        {
            var emoTarget = target as IEmotional;
            if (emoTarget != null)
                emoTarget.GainEmotion(emotion, 0.334f);
            var pushTarget = target as IPushable;
            if (pushTarget != null)
                pushTarget.TryPush(dir, dmg, 1.5f);
            signalBus.Emit(Signals.HitTarget, target);
        }
        return success;
    }

    public bool IsDead()
    {
        return isDead;
    }

    public struct Signals
    {
        public const string HitTarget = "hitTarget";
    }
}
