/*
 * Turns the player's input actions into the character's combat and utility actions: emotion
 * switching, a three-step attack combo, shield blocking, dash pre-indication, breathing and
 * interacting. CheckActions reads the actions in a fixed priority order, and emotion change,
 * attack, held block, held breathe and interact each return once handled, so a frame triggers at
 * most one of those five. Each action asks the entity's action state machine with CanSwitchTo
 * before switching states, and most fall back to IDLE when done. Attack runs its hit detection,
 * forward lunge and recovery through timers on the entity's Timer. TakeBlock reports whether a
 * blocking stance absorbed a hit of the given damage.
 */
using System;
using UnityEngine;
using PlayerInputsNS;
using GameObjectExt;
using yaSingleton;
using Managers;
using EntitiesNS;
using EmotionNS;
using StateMachineNS;

public class EllieActionCtrl : BaseActionCtrl
{
    public EllieEntity Ellie => entity as EllieEntity;
    /// <summary>
    /// Holds whichever attack timer is pending, either the swing or the post-attack cooldown, so a
    /// new Attack can clear it before scheduling its own.
    /// </summary>
    private TimerInstance atkTimerInst;

    public Collider2D attackHitBox;
    public Collider2D blockHitBox;
    public SpriteRenderer shieldSprite;
    /// <summary>
    /// Latch set false when a swing starts and true again when the swing timer completes, so
    /// presses during a swing are ignored.
    /// </summary>
    public bool canAttack = true;

    /// <summary>
    /// Combo step: 0, 1 and 2 pick ATTACK, ATTACK2 and ATTACK3. It rises by one per started swing
    /// and returns to 0 only when the post-attack cooldown runs afterAttack.
    /// </summary>
    public int atkCount = 0;

    private AudioSource atkAudio;
    private AudioSource hitAudio;
    private AudioSource blockAudio;
    private AudioSource breatheAudio;
    private AudioSource interactAudio;

    public AudioClip atkClip;
    public AudioClip hitClip;
    public AudioClip blockClip;
    public AudioClip breathClip;
    public AudioClip interactClip;

    /// <summary>
    /// Scales the emotion drained per frame while breathing, e.g. EMO_RATE 0.05 over a 0.02 s frame
    /// loses 0.05 * 0.02 * 8 = 0.008.
    /// </summary>
    public float breatheMultiplier = 8f;

    public float hurtTime = 1f;
    public float postHurtTime = 2f;
    public float hurtFadeAlpha = 0.75f;
    public float interactCastDistance = 2.5f;

    /// <summary>
    /// Turns the held dash input into edges, so PreDashIndicateOn and PreDashIndicateOff are each
    /// emitted once per press and release rather than every frame.
    /// </summary>
    public bool wasDashInputDown;

    // shield block regen
    protected TimerInstance shieldTimer;
    /// <summary>
    /// Returns before reading any input while the game is paused or a cutscene runs.
    /// </summary>
    public override void CheckActions()
    {
        if (GameManager.PlayState.isPaused) return;
        if (GameManager.PlayState.isCutscene) return;

        if (!Ellie) return;

        var inputCtrl = Ellie.InputCtrl;

        // EMOTION CHANGES
        var emoChange = inputCtrl.GetInputAction("EmotionChange");
        if (emoChange != null && emoChange.IsJustPressed())
        {
            Emotion emotion = emoChange.Get<Emotion>();
            // The switch needs a full fill of at least 1. The press is consumed by the return
            // below even when the fill is short, so attack and the other actions are not checked
            // that frame.
            if (Ellie.EmotionModel.GetEmotionFill(emotion) >= 1)
            {
                Ellie.ChangeEmotion(emotion);
            }
            return;
        }

        // ATTACKING
        var atk = inputCtrl.GetInputAction("Attack");
        if (atk != null && atk.IsJustPressed())
        {
            Attack();
            return;
        }

        // BLOCKING
        var block = inputCtrl.GetInputAction("Block");
        if (block != null)
        {
            // Block is called every frame while held; it returns early when already in BLOCK, so
            // only the first frame switches state.
            if (block.IsDown())
            {
                Block();
                return;
            }
            else if (block.IsUp())
            {
                // Releasing leaves BLOCK; UnBlock does nothing when not blocking.
                UnBlock();
            }
        }

        // PREPARING A DASH
        var dash = inputCtrl.GetInputAction("Dash");
        if (dash != null)
        {
            // Dash has no return, so a held breathe or a pressed interact can still be handled in
            // the same frame as a dash edge.
            if (dash.IsDown() && !wasDashInputDown)
            {
                // preDash

                wasDashInputDown = true;

                GameManager.SignalBus.Emit(GameManager.Signals.PreDashIndicateOn);
            }

            if (dash.IsUp() && wasDashInputDown)
            {
                // cancel preDash

                wasDashInputDown = false;

                GameManager.SignalBus.Emit(GameManager.Signals.PreDashIndicateOff);
            }
        }

        // BREATHING
        var breathe = inputCtrl.GetInputAction("Breathe");
        if (breathe != null)
        {
            // Breathe is called every frame while held and drains emotion on each call, so the
            // drain follows frame time.
            if (breathe.IsDown())
            {
                Breathe();
                return;
            }
            else if (breathe.IsUp())
            {
                UnBreathe();
            }
        }

        // INTERACTING
        var interact = inputCtrl.GetInputAction("Interact");
        if (interact != null && interact.IsJustPressed())
        {
            Interact();
            return;
        }
    }

    public void Attack()
    {
        if (!Ellie) return;
        var actionState = Ellie.actionState;
        var atk = Ellie.InputCtrl.GetInputAction("Attack");

        print("A");
        // Any one of the three attack states being reachable lets the combo go on; which one is
        // entered is decided by atkCount below.
        if (!actionState.CanSwitchTo("ATTACK") && !actionState.CanSwitchTo("ATTACK2") && !actionState.CanSwitchTo("ATTACK3"))
        {
            Debug.Log("Cannot switch to attack");
            return;
        }


        if (!canAttack) return;
        canAttack = false;

        // Direction is captured at the press and used for every hit of this swing, while the lunge
        // below reads the current facing on each tick.
        var dir = entity.FacingDirection;

        print($"taps: {atkCount}");
        // Example: a first press enters ATTACK and atkCount becomes 1. A press after the swing
        // ends but before the cooldown runs out enters ATTACK2, because the timer cleared below
        // would otherwise have reset the count.
        switch (atkCount)
        {
            case 0:
                actionState.SwitchToState("ATTACK");
                break;
            case 1:
                actionState.SwitchToState("ATTACK2");
                break;
            case 2:
                actionState.SwitchToState("ATTACK3");
                break;
            // After the third step a press only resets the count; canAttack stays false until the
            // still pending cooldown timer runs afterAttack.
            default:
                atkCount = 0;
                return;
        }
        atkCount++;

        var hitBoxes = Ellie.HitBoxes;

        // Cleared so the tick callback picks afresh the first hitbox that is active during this
        // swing.
        attackHitBox = null;
        // Higher speed shortens the swing, e.g. actionTime 0.4 with SPD 2 gives 0.2 s.
        float actionTimeFiltered = actionTime / Ellie.Stats.SPD;

        // Normal movement is off for the whole swing and its cooldown; only the lunge in the tick
        // moves the character.
        Ellie.MoveCtrl.canMove = false;

        // Shared by the tick closure so the hit sound and slash effect play only on the first
        // successful hit of a swing, however many targets it hits.
        bool isHitting = false;
        {
            // Clearing the pending timer, which may be the previous swing's cooldown, keeps its
            // afterAttack from resetting atkCount and state in the middle of a combo.
            Ellie.Timer.ClearInstance(atkTimerInst);
            atkTimerInst = Ellie.Timer.SetTimeout(
            () =>
            {
                // Swing completion hides the hitbox, enters POSTATTACK and re-allows attacking, so
                // a press during the cooldown chains the next combo step.
                attackHitBox?.gameObject.SetActive(false);
                actionState.SwitchToState("POSTATTACK");
                canAttack = true;

                System.Action afterAttack = delegate ()
                {
                    Ellie.MoveCtrl.canMove = true;
                    atkCount = 0;
                    actionState.SwitchToState("IDLE");
                    canAttack = true;
                };

                // check if actionState is postattack
                if (actionState.isCurrentState("POSTATTACK"))
                {
                    // If POSTATTACK could not be entered, afterAttack runs at once instead of
                    // after actionCoolDown.
                    atkTimerInst = Ellie.Timer.SetTimeout(
                        () => { afterAttack(); },
                        actionCoolDown,
                        TimeProcessMode.IDLE
                    );
                }
                else afterAttack();
            },
            (float t) =>
            {
                // Takes the first active box in Ellie.HitBoxes; until one is active, this tick
                // deals no damage and does not lunge.
                foreach (var box in hitBoxes)
                {
                    if (box.gameObject.activeSelf)
                    {
                        attackHitBox = box;
                        break;
                    }
                }
                if (attackHitBox == null) return;

                // If the state machine has left every attack state, the swing timer is
                // force-completed so its completion cleanup runs now.
                if (!actionState.isCurrentState("ATTACK") && !actionState.isCurrentState("ATTACK2") && !actionState.isCurrentState("ATTACK3"))
                {
                    Ellie.Timer.ForceCompleteInstance(atkTimerInst);
                    return;
                }
                var contacts = attackHitBox.GetComponent<ColliderLayerComp>()?.GetCurrentCollisions(attackHitBox);
                foreach (var contact in contacts)
                {
                    contact.GetComponent<ColliderLayerComp>();
                    var e = contact.GetComponentInAncestors<IDamageable>();

                    // Self and any EllieEntity are skipped; each other damageable contact is tried
                    // on every tick while it overlaps the hitbox.
                    if (e != null && e != entity && !(e is EllieEntity))
                    {
                        float dmg;

                        dmg = Ellie.Stats.ATK;

                        if (Ellie.TryAttack(e, dmg, dir))
                        {
                            if (!isHitting)
                            {
                                isHitting = true;
                                hitAudio = AudioManager.Instance.Play(hitClip, transform);

                                // VFX slash here

                                var vfxManager = GameObject.FindAnyObjectByType<VFXManager>();

                                int idx = GameManager.GetEmotionIndex(Ellie.CurrentEmotion);
                                // The integer Random.Range excludes its upper bound, so this picks
                                // palette 0 or 1, then the colour for the current emotion's index.
                                var rndPalette = GameManager.ColorPalettes.palettes[UnityEngine.Random.Range(0, 2)];
                                var color = rndPalette[idx];

                                vfxManager?.SpawnVFX("slash", e.HurtBox.transform.position, UnityEngine.Random.Range(0f, 360f), color);
                            }
                        }

                    }
                }

                // Lunge speed eases from 0.1 toward 1 as t rises, e.g. t 0.5 gives Quadratic.Out
                // 0.75 and speed 0.1 + 0.9 * 0.75 = 0.775.
                float easeFactor = Easing.Quadratic.Out(t);
                float moveSpd = Mathf.Lerp(0.1f, 1f, easeFactor);
                Ellie.MoveCtrl.TryMove(Ellie.FacingDirection, moveSpd);
            },
            actionTimeFiltered,
            TimeProcessMode.FIXED
        );
        }
        // The swing sound plays for every started attack, hit or not.
        atkAudio = AudioManager.Instance.Play(atkClip, transform);
    }

    // SHIELD BLOCK
    public void Block()
    {
        if (!Ellie) return;
        var actionState = Ellie.actionState;
        // Entering only when allowed and not already blocking makes repeated calls while the
        // button is held harmless.
        if (!actionState.CanSwitchTo("BLOCK")) return;
        if (actionState.isCurrentState("BLOCK")) return;

        actionState.SwitchToState("BLOCK");
        GameManager.GetDirectionIndex(Ellie.FacingDirection);
        // Both the hitbox's GameObject and its collider are switched on.
        if (blockHitBox)
        {

            blockHitBox.gameObject.SetActive(true);
            blockHitBox.enabled = true;
        }

    }
    public void UnBlock()
    {
        if (!Ellie) return;
        var actionState = Ellie.actionState;
        // Only a current block is ended, so releasing the button during another state does not
        // force IDLE.
        if (!actionState.isCurrentState("BLOCK")) return;

        if (blockHitBox)
        {
            blockHitBox.gameObject.SetActive(false);
        }

        actionState.SwitchToState("IDLE");
    }
    /// <summary>
    /// Returns true when a blocking stance took the hit, whether it was paid for with stamina or
    /// let some damage through.
    /// </summary>
    public bool TakeBlock(float dmg)
    {
        if (!Ellie) return false;

        // When the "spUse" preference is "no", blocking never absorbs a hit.
        if (PlayerPrefs.HasKey("spUse") && PlayerPrefs.GetString("spUse") == "no")
        {
            return false;
        }

        var actionState = Ellie.actionState;
        // Stats must be EllieStats for SP and SP_USE; otherwise nothing is blocked.
        if (Ellie.Stats is not EllieEntity.EllieStats stats)
            return false;

        if (actionState.isCurrentState("BLOCK"))
        {
            float spUse = stats.SP_USE;
            // Cost shrinks with defence, e.g. SP_USE 30 with DEF 2 costs 15; with DEF 0 the full
            // 30 is charged.
            if (stats.DEF != 0)
            {
                spUse = stats.SP_USE / stats.DEF;
            }
            if (stats.SP >= spUse)
            {
                stats.SP -= spUse;

                // The shield is made nearly transparent and its alpha then follows t back up over
                // 1.5 s. Any earlier fade timer is cleared first, so each blocked hit restarts the
                // fade.
                if (shieldSprite)
                {
                    var color = shieldSprite.color;
                    color.a = .01f;
                    shieldSprite.color = color;
                    shieldTimer?.manager?.ClearInstance(shieldTimer);
                    shieldTimer = Ellie.Timer.SetTimeout(delegate ()
                    {
                        color = shieldSprite.color;
                        color.a = 1f;
                        shieldSprite.color = color;
                    }, delegate (float t)
                    {
                        color = shieldSprite.color;
                        color.a = t;
                        shieldSprite.color = color;
                    }, 1.5f, TimeProcessMode.IDLE);
                }
            }
            else
            {
                // Without enough stamina the block still counts, but half of dmg/DEF gets through,
                // e.g. 20 dmg with DEF 2 deals 5, and with DEF 0 it deals 10.
                Ellie.Hurt(stats.DEF != 0 ? dmg / (2 * stats.DEF) : dmg / 2);
            }
            // The block sound plays on both paid and unpaid blocks.
            blockAudio = AudioManager.Instance.Play(blockClip, transform);
            return true;
        }
        return false;
    }

    public void Breathe()
    {
        if (!Ellie) return;
        var actionState = Ellie.actionState;
        string sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        // Breathing is disabled in any active scene whose name contains "DrOffice".
        if (sceneName.Contains("DrOffice")) return;

        // When breathing can neither start nor continue, the breath AudioSource component is
        // destroyed.
        if (!actionState.CanSwitchTo("BREATHE") && !actionState.isCurrentState("BREATHE"))
        {
            GameObject.Destroy(breatheAudio);
            UnBreathe();
        }
        if (!actionState.isCurrentState("BREATHE"))
        {
            actionState.SwitchToState("BREATHE");
        }

        // Emotion drains only while the state machine actually holds BREATHE.
        if (!actionState.isCurrentState("BREATHE")) return;
        Ellie.LoseEmotion(Ellie.Stats.EMO_RATE * Time.deltaTime * breatheMultiplier);

        // The clip is replayed only after the previous one stops, so breath sounds do not stack.
        if (breatheAudio && breatheAudio.isPlaying) return;
        breatheAudio = AudioManager.Instance.Play(breathClip, transform);
    }

    public void UnBreathe()
    {
        if (!Ellie) return;
        var actionState = Ellie.actionState;
        if (!actionState.isCurrentState("BREATHE")) return;

        actionState.SwitchToState("IDLE");
    }

    public void Interact()
    {
        if (!Ellie) return;
        var actionState = Ellie.actionState;

        // INTERACT lasts only for this call; the state returns to IDLE before the method ends.
        if (!actionState.CanSwitchTo("INTERACT")) return;
        actionState.SwitchToState("INTERACT");

        var contacts = new System.Collections.Generic.List<Collider2D>();
        // Collects every collider overlapping the trigger box through an unconfigured
        // ContactFilter2D.
        Ellie.TriggerBox.OverlapCollider(new ContactFilter2D(), contacts);
        foreach (var contact in contacts)
        {
            var interactable = contact?.GetComponentInAncestors<IInteractable>();
            // Stops at the first interactable whose TryInteract succeeds; the direction argument
            // is always Vector2.zero.
            if (interactable != null && Ellie.TryInteract(interactable, Vector2.zero))
            {
                break;
            }
        }

        actionState.SwitchToState("IDLE");
    }
}
