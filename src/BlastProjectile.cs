/*
 * A projectile that plays a blast clip and sound for the direction it faces, tints its sprites by
 * its emotion, and fades out and deactivates when it dies. Start finds the Animator, links the
 * move controller back to this projectile, hands the move controller to child visibility handlers,
 * resets to alive, and then subscribes to facing-direction changes on the move controller's signal
 * bus. Collider properties are looked up again from the collision controller by layer name on each
 * access. The single-box variants take the first match or null. Death runs a 0.35 second fade on
 * GameManager.Timer, and Alive clears that timer and restores full alpha.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EntitiesNS;
using Cinemachine;
using SignalBusNS;

public class BlastProjectile : Projectile
{
    public SignalBus signalBus = null;
    public AudioSource blast;
    /// <summary>
    /// Last emotion applied by UpdateColor, so the recolour only runs when emotion changes. Both
    /// fields start at the enum default, so a projectile whose emotion starts at that value is not
    /// tinted until it changes.
    /// </summary>
    protected EmotionNS.Emotion oldEmotion;
    public EmotionNS.Emotion emotion;

    public CollisionCtrl CollisionCtrl;
    public BaseMoveCtrl MoveCtrl;

    /// <summary>
    /// Knockback force and duration, passed to TryPush on targets that implement IPushable.
    /// </summary>
    public float knockBackPower = 3f;
    public float knockBackTime = 0.2f;

    /// <summary>
    /// Hurt kills the projectile when a single damage amount is at least this value. Smaller hits
    /// do nothing and do not add up. With 1, Hurt(0.5) returns false and Hurt(1) dies.
    /// </summary>
    public float durability = 1f;

    public float lifeTime = 3f;

    public Color emoColor = Color.white;

    /// <summary>
    /// Objects to have their <see cref="Transform.localScale.x"/> to be flipped based on the <see cref="Projectile.FacingDirection"/> automatically.
    /// </summary>
    /// <remarks>
    /// For instance, the arrow projectiles' graphics don't flip unless told to.  
    /// It has its <see cref="Renderer"/> flipped its <see cref="SpriteRenderer.flipX"/>.
    /// We pass that to this array and series of <see cref="GameObject"/>, and the object has it localscale flipped.
    /// </remarks>
    public GameObject[] flippableObjects = new GameObject[] { };

    /// <summary>
    /// <see cref="Renderer"/> objects to have their emoColor updated.
    /// </summary>
    public Renderer[] renderersToColor = new Renderer[] { };

    /// <summary>
    /// Every access asks the collision controller again and builds a new array.
    /// </summary>
    public override Collider2D[] MoveColliders => CollisionCtrl.GetCollidersWithLayer("movebox").ToArray();
    public override Collider2D MoveCollider => MoveCtrl.moveCollider;

    public override Rigidbody2D KinematicBody => GetComponent<Rigidbody2D>();

    public override Vector2 MotionDirection { get => MoveCtrl.motionDir; set => MoveCtrl.motionDir = value; }
    public override Vector2 FacingDirection { get => MoveCtrl.facingDir; set => MoveCtrl.facingDir = value; }
    public override float MoveSpeed { get => MoveCtrl.movementSpeed; set => MoveCtrl.movementSpeed = value; }
    /// <summary>
    /// Depth is the z of the rigidbody's transform. The setter copies the position, edits z and
    /// writes it back, because Vector3 is a struct.
    /// </summary>
    public override float Depth { get => KinematicBody.transform.position.z;
        set
        {
            Vector3 newPos = KinematicBody.transform.position;
            newPos.z = value;
            KinematicBody.transform.position = newPos;
        }
    }

    public override Collider2D[] TouchBoxes => CollisionCtrl.GetCollidersWithLayer("touchbox").ToArray();

    /// <summary>
    /// The first touchbox-layer collider, or null when there is none.
    /// </summary>
    public override Collider2D TouchBox => TouchBoxes.Length > 0 ? TouchBoxes[0] : null;

    public override Collider2D HitBox => HitBoxes.Length > 0 ? HitBoxes[0] : null;
    public override Collider2D[] HitBoxes => CollisionCtrl.GetCollidersWithLayer("hitbox").ToArray();

    public override Collider2D[] HurtBoxes => CollisionCtrl.GetCollidersWithLayer("hurtbox").ToArray();

    public override Collider2D HurtBox => HurtBoxes.Length > 0 ? HurtBoxes[0] : null;

    private Animator animator;


    public virtual void Start()
    {
        animator = GetComponentInChildren<Animator>();

        // Runs before the handlers and the subscription, so a ProjectileMoveCtrl already points
        // back at this projectile.
        InitializeControllers();
        InitializeVisibilityHandlers();
        Alive();
        MoveCtrl.signalBus.On<Vector2>("facingDirectionChange", OnFacingDirectionChange);
        // Called once by hand so the starting clip and flip match the current motion direction.
        // This also plays the blast sound once at start.
        OnFacingDirectionChange(MotionDirection);
    }

    /// <summary>
    /// Adds <see cref="ProjectileMoveCtrl"/>
    /// </summary>

    protected override void InitializeVisibilityHandlers()
    {
        // Each child handler gets the move controller added once, with Contains preventing
        // duplicates, and DisableComponents is then called right away.
        VisibilityHandler[] handlers = GetComponentsInChildren<VisibilityHandler>();
        foreach (VisibilityHandler vh in handlers)
        {
            List<MonoBehaviour> toHandle = vh.componentsToHandle;

            if (!toHandle.Contains(MoveCtrl))
            {
                toHandle.Add(MoveCtrl);
            }

            vh.DisableComponents();
        }
    }

    protected virtual void InitializeControllers()
    {

        // Only a ProjectileMoveCtrl gets the back-reference; other BaseMoveCtrl types are left as
        // they are.
        if (MoveCtrl is ProjectileMoveCtrl projMoveCtrl)
        {
            projMoveCtrl.projectile = this;
        }
    }

    protected virtual void OnFacingDirectionChange(Vector2 newDir)
    {
        // Normalizing changes only this copy of the struct parameter, not the caller's vector.
        newDir.Normalize();

        int dirIdx = GameManager.GetDirectionIndex(GameManager.ForceConvertVector(newDir));
        bool flip = false;
        // Every direction change replays the blast sound, not just the first.
        blast.PlayOneShot(blast.clip);
        // An index that matches no case plays no clip and leaves flip false.
        switch (dirIdx)
            {
                // Top Clockwise
                case GameManager.DIR_IND_TOP: animator.Play("BlastT"); break;
                case GameManager.DIR_IND_TOP_RIGHT: animator.Play("BlastTR"); break;
                case GameManager.DIR_IND_RIGHT: animator.Play("BlastR"); break;
                case GameManager.DIR_IND_BOTTOM_RIGHT: animator.Play("BlastBR"); break;
                case GameManager.DIR_IND_BOTTOM: animator.Play("BlastB"); break;
                // The three left-side directions reuse the right-side clips and set flip, so only
                // five clips are needed.
                case GameManager.DIR_IND_BOTTOM_LEFT: animator.Play("BlastBR"); flip = true; break;
                case GameManager.DIR_IND_LEFT: animator.Play("BlastR"); flip = true; break;
                case GameManager.DIR_IND_TOP_LEFT: animator.Play("BlastTR"); flip = true; break;
            }

       

        foreach (GameObject go in flippableObjects)
        {
            if (go)
            {
                Vector3 scale = go.transform.localScale;

                if (flip)
                {
                    // Using Abs sets the sign instead of toggling it, so repeated calls with the
                    // same direction give the same result: x 2 with flip becomes -2, and -2 with
                    // flip stays -2.
                    scale.x = -System.Math.Abs(scale.x);
                }
                else
                {
                    scale.x = System.Math.Abs(scale.x);
                }

                go.transform.localScale = scale;
            }
        }

    }
    // Update is called once per frame
    public virtual void Update()
    {
        UpdateColor();
    }

    public void UpdateColor()
    {
        if (isDead) { return; }

        if (oldEmotion == this.emotion) { return; }

        oldEmotion = this.emotion;

        // The emotion's index selects a colour from palette 0. Only SpriteRenderer entries are
        // tinted; other renderer types and empty slots are skipped.
        int emoIdx = GameManager.GetEmotionIndex(this.emotion);
        emoColor = GameManager.ColorPalettes.palettes[0][emoIdx];

        foreach (Renderer rn in renderersToColor)
        {

            if (rn)
            {
                if (rn is SpriteRenderer sr)
                {
                    sr.color = emoColor;
                }
            }
        }
    }



    public virtual void Alive()
    {
        isDead = false;

        // The null-conditional chain means no pending death timer is fine. A pending fade is
        // cleared, so reviving stops the deactivation.
        deathTimer?.manager?.ClearInstance(deathTimer);

        foreach(Renderer rn in renderersToColor)
        {
            if (rn)
            {
                if (rn is SpriteRenderer sr)
                {
                    Color color = sr.color;
                    color.a = 1f;
                    sr.color = color;
                }
            }
        }
    }
    protected TimerInstance deathTimer;
    public bool isDead = false;
    public override bool Die()
    {
        // A second call returns false without restarting the fade.
        if (isDead) { return false; }

        isDead = true;

        deathTimer?.manager?.ClearInstance(deathTimer);

        // The progress callback sets each sprite's alpha to 1 minus t, so t 0.25 gives alpha 0.75.
        // At the end the object is deactivated, not destroyed.
        deathTimer = GameManager.Timer.SetTimeout(() =>
        {
            gameObject.SetActive(false);
        }, (t) =>
        {
            foreach (Renderer rn in renderersToColor)
            {
                if (rn)
                {
                    if (rn is SpriteRenderer sr)
                    {
                        Color color = sr.color;
                        color.a = 1f - t;
                        sr.color = color;
                    }
                }
            }
        }, 0.35f);

        return true;
    }

    public override bool Heal(float amt)
    {
        return false;
    }

    public override bool Hurt(float amt)
    {
        // Returns true only when this hit killed the projectile.
        if (amt >= durability)
        {
            Die();

            return true;
        }

        return false;
    }

    public override bool IsDead()
    {
        return isDead;
    }

    public override void Move(Vector2 motionDir)
    {
        MoveCtrl.TryMove(motionDir, 1f);
    }

    public override bool TakeDamage(IAttacker attacker, float amt, Vector2 dir)
    {
        
        // Always reports success, whether or not Hurt killed it.
        Hurt(amt);
        return true;
    }

    public override bool TouchBy(IActor toucher, Vector2 position)
    {
        
        // Any touch destroys the projectile.
        Die();
        return true;
    }

    public override bool TryAttack(IDamageable target, float dmg, Vector2 dir)
    {
        // Needs the hitbox to touch the target's hurtbox. If it doesn't, nothing happens and the
        // projectile lives on.
        if (!HitBox.IsTouching(target.HurtBox)) { return false; }

        bool atkResult = target.TakeDamage(this, dmg, dir);

        // The projectile dies, the target gains emotion and is pushed even when TakeDamage
        // returned false. Only the return value reflects the target's answer.
        Die();

        if (target is IEmotional emoTarget)
        {
            emoTarget.GainEmotion(emotion, 0.334f);
        }

        if (target is IPushable pushable)
        {
            pushable.TryPush(dir, knockBackPower, knockBackTime);
        }

        return atkResult;
    }

    public override bool TryElevate(float depth)
    {
        // Projectiles never change elevation this way.
        return false;
    }

    public override bool TryMove(Vector2 motionDir, float speed)
    {
        return MoveCtrl.TryMove(motionDir, speed);
    }

    public struct Signals
    {
        public const string HitTarget = "hitTarget";
    }
}
