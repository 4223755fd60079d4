/*
 * NPC whose movement, facing and speed live in MoveCtrl. Its interact, trigger and move colliders
 * are fetched from CollisionCtrl by layer name on every read. The Do hooks are empty and
 * InteractBy refuses. Pushes are driven by a timer from a TimerManager that is added on demand.
 */
using UnityEngine;
using EntitiesNS;

public class PatientWispEntity : NPC
{
	public BaseMoveCtrl MoveCtrl;
	public BaseSpriteCtrl SpriteCtrl;

	public BaseInputCtrl InputCtrl;
	public BaseAudioCtrl AudioCtrl;
	public BaseCanvasCtrl CanvasCtrl;
	public CollisionCtrl CollisionCtrl;

	public EmotionNS.Emotion CurrentEmotion;

	/// <summary>
	/// Adds a TimerManager on first use, so later reads return that same one.
	/// </summary>
	public TimerManager Timer
    {
        get{
            TimerManager timer = GetComponent<TimerManager>();
            if(!timer) {
                timer = gameObject.AddComponent<TimerManager>();
            }
            return timer;
        }
    }

    /// <summary>
    /// Each singular collider getter returns the first collider on the matching layer, or null when
    /// there is none. Every read rebuilds the array.
    /// </summary>
    public override Collider2D InteractBox {
		get {
			Collider2D[] colliders = InteractBoxes;
            if (colliders.Length > 0) {
                return colliders[0];
            } else {
                return null;
            }
		}
	}
	public override Collider2D[] InteractBoxes {
		get {
			return CollisionCtrl.GetCollidersWithLayer("interactbox").ToArray();
		}
	}
	public override Collider2D TriggerBox {
		get {
			Collider2D[] colliders = TriggerBoxes;
            if (colliders.Length > 0) {
                return colliders[0];
            } else {
                return null;
            }
		}
	}
	public override Collider2D[] TriggerBoxes {
		get {
			return CollisionCtrl.GetCollidersWithLayer("triggerbox").ToArray();
		}
	}

    public override Collider2D[] MoveColliders {
        get {
            return CollisionCtrl.GetCollidersWithLayer("movebox").ToArray();
        }
    }

    public override Collider2D MoveCollider {
		get {
			Collider2D[] colliders = MoveColliders;
            if (colliders.Length > 0) {
                return colliders[0];
            } else {
                return null;
            }
		}
	}
	/// <summary>
	/// Looked up on every read; Depth goes through this body's transform.
	/// </summary>
	public override Rigidbody2D KinematicBody {
		get {
			return GetComponent<Rigidbody2D>();
		}
	}

	public override Vector2 MotionDirection {
		get {
			return MoveCtrl.motionDir;
		}
		set => MoveCtrl.motionDir = value;  
	}
	public override Vector2 FacingDirection {
		get {
			return MoveCtrl.facingDir;
		}
		set => MoveCtrl.facingDir = value;
	}
	public override float MoveSpeed {
		get {
			return MoveCtrl.movementSpeed;
		}
		set => MoveCtrl.movementSpeed = value;
	}
	/// <summary>
	/// Depth is the z of the position. TryElevate adds to it and always reports success. For
	/// example, z 1 plus 0.5 gives 1.5.
	/// </summary>
	public override float Depth {
		get {
			return KinematicBody.transform.position.z;
		}
		set {
			var pos = this.KinematicBody.transform.position;
			pos.z = value;
			this.KinematicBody.transform.position = pos;
		}
	}

	#region unity update functions

	protected virtual void Update() {}
	protected virtual void FixedUpdate() {}

    #endregion


    #region action callback functions

    /// <summary>
    /// Casts this through object to T. A T that this entity is not an instance of throws
    /// InvalidCastException.
    /// </summary>
    public override void Do<T> (System.Action<T> action)
	{
		action((T)(object)this);
	}
	public override void DoInteract() {}
	public override void DoMove() {}
	public override void DoPush() {}
	public override void DoSpeak() {}
	public override void DoTouch() {}
    #endregion


	/// <summary>
	/// Returns false, so it reports that no interaction took place.
	/// </summary>
	public override bool InteractBy(IActor interactor)
    {
        return false;
    }

	public override void Move(Vector2 motionDir)
    {
        // Motion and facing both take the input vector. The DoMove hook runs before MoveCtrl moves
        // at MoveSpeed.
        MotionDirection = motionDir;
        FacingDirection = motionDir;
        DoMove();
        MoveCtrl.TryMove(motionDir, MoveSpeed);
    }

	public override bool TryElevate(float depth)
	{
		Depth += depth;
		return true;
	}
	public override bool TryInteract(IInteractable interactable, Vector2 position)
	{
		// DoInteract runs only when the interactable accepts.
		bool isInteracted = interactable.InteractBy(this);
		if(isInteracted)
		{
			DoInteract();
		}
		return isInteracted;
	}

	public override bool TryMove(Vector2 motionDir, float speed)
	{
		return MoveCtrl.TryMove(motionDir,speed);
	}

	public override bool TryPush(Vector2 dir, float speed, float time)
	{
		// Each tick moves at speed times 1 - t, so t 0.25 gives 0.75 of the speed. On completion
		// it moves once more at full speed and runs DoPush. The method returns true at once,
		// before any movement.
		Timer.SetTimeout(() => {
            TryMove(dir, speed);
            DoPush();
        }, (float t) => {
            Easing.Quadratic.In(t);
			float newVal = Mathf.Lerp(0, speed, 1-t);
            TryMove(dir, newVal);
        }, time);
		return true;
	}

	public override bool TryTouch(ITouchable touchable, Vector2 position)
	{
		return touchable.TouchBy(this, position);
	}
}
