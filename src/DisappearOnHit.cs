/*
 * A breakable object that plays "bookBreak" and deactivates after timeTakenToDisappear seconds
 * when damaged by an EllieEntity or BlastExplosion; it refuses every other attacker. The timeout
 * runs on a TimerManager on the same object.
 */
using GameObjectExt;
using UnityEngine;
using EntitiesNS;

/// <summary>
/// A hit interraction that makes the book disappear after a certain amount of time.
/// </summary>

public class DisappearOnHit : MonoBehaviour, EntitiesNS.IDamageable, EntitiesNS.ILiving
{
    private Animator animator;
    public Collider2D[] HurtBoxes =>  new Collider2D[] { HurtBox };
    public Collider2D HurtBox => contactCollider;

    public Collider2D contactCollider;

    public float timeTakenToDisappear = 1f;

    private TimerManager timerManager;

    /// <summary>
    /// Gets the TimerManager lazily: it reuses one on this object or adds one, so the timeout works
    /// without setup.
    /// </summary>
    public TimerManager Timer
    {
        get
        {
            if (!timerManager)
            {
                timerManager = GetComponent<TimerManager>();
                if (!timerManager)
                {
                    timerManager = gameObject.AddComponent<TimerManager>();
                }

            }

            return timerManager;
        }
    }



    private void Start()
    {
        animator = GetComponentInChildren<Animator>();
    }


    /// <summary>
    /// Starts the same break sequence as a hit, and returns false.
    /// </summary>
    public bool Die()
    {
        DoDestroy();
        return false;
    }

    public void DoDestroy()
    
    {
        animator.Play("bookBreak");
        this.Timer?.SetTimeout(() =>
        {
            gameObject.SetActive(false);
        }, timeTakenToDisappear);
        
    }

    public void DoDie()
    {
    }

    public void DoHeal()
    {
    }

    public void DoHurt()
    {
    }

    public bool Heal(float amt)
    {
        return false;
    }

    public bool Hurt(float amt)
    {
        return false;
    }

    public bool IsDead()
    {
        // Counts as dead once the timeout deactivates the object or the component is disabled.
        return !this.isActiveAndEnabled;
    }

    /// <summary>
    /// The amount and direction are ignored. Only the attacker's type decides, and only EllieEntity
    /// or BlastExplosion break the object.
    /// </summary>
    public bool TakeDamage(IAttacker attacker, float amt, Vector2 dir)
    {
        print($"atk:{attacker}");
        if (attacker is EllieEntity || attacker is BlastExplosion)
        {
            DoDestroy();

            return true;
        }

        return false;
    }
}
