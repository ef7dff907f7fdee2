/*
 * Moves a game object through a queue of targets and drives its animator, footstep audio and
 * sorting layer as it goes. Callers fill the queue directly with Push, or with MoveTo, which
 * publishes a path request and appends the returned walk points. Each frame OnUpdate works only on
 * the head target: it turns toward it, steps toward it, and dequeues it once the target reports
 * completion. An empty queue, pausing or the CanMove lock each stop movement, audio and the
 * animator speed parameter together.
 */
namespace GartaLin
{
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Mover
	/// </summary>
	public class Mover : BaseComponent
	{
		// the speed this mover will move with
		/// <summary>
		/// The speed.
		/// </summary>
		public float speed = 2.0f;
		// If this mover has an animator, assign this on awake
		/// <summary>
		/// The animator.
		/// </summary>
		public Animator animator;
		// Character, usually this gets assigned in the awake method on finding
		// out which moveableCharacter interface is attached on the game object
		/// <summary>
		/// The character.
		/// </summary>
		protected Interfaces.IMoveableCharacter character;

		/// <summary>
		/// The target queue.
		/// </summary>
		protected Queue<MoverTarget> targetQueue = new Queue<MoverTarget>();
		/// <summary>
		/// The is lerp orientation.
		/// </summary>
		protected bool isLerpOrientation = true;
		/// <summary>
		/// The lerp speed.
		/// </summary>
		protected float lerpSpeed = 10.0f;
		/// <summary>
		/// The previous orientation.
		/// </summary>
		private Vector3 previousOrientation = Vector2.one;
		/// <summary>
		/// The audio source.
		/// </summary>
		protected AudioSource audioSource;
		/// <summary>
		/// The is paused.
		/// </summary>
		protected bool isPaused = false;

		/// <summary>
		/// The lock free move while ordered.
		/// </summary>
		public bool lockFreeMoveWhileOrdered = false;

		/// <summary>
		/// Raises the awake event.
		/// </summary>
		public override void Awake()
		{
			base.Awake();
			// Any animator assigned in the inspector is replaced by this search, and becomes null
			// when no animator is found.
			animator = GetComponentInChildren<Animator>();
			character = GetComponentInChildren<Interfaces.IMoveableCharacter>();
			audioSource = GetComponent<AudioSource>();
		}

		/// <summary>
		/// Completes the path point.
		/// </summary>
		/// <param name="point">Point.</param>
		public void CompletePathPoint(PathPoint point)
		{
			// Passes the path point's sorting layer id to the character, so Awake must already
			// have found an IMoveableCharacter.
			character.SetMapLayer(point.sortingLayerId);
		}

		/// <summary>
		/// Determines whether this instance can move.
		/// </summary>
		/// <returns><c>true</c> if this instance can move; otherwise, <c>false</c>.</returns>
		public bool CanMove()
		{
			// Only a WorkerEntity can block movement here, and only while lockFreeMoveWhileOrdered
			// is set; any other character, including none, gets true.
			if (lockFreeMoveWhileOrdered == true &&
				character is Classes.WorkerEntity &&
				(character as Classes.WorkerEntity).CanMove() == false)
				return false;
			else
				return true;
		}

		/// <summary>
		/// Raises the update event.
		/// </summary>
		public override void OnUpdate()
		{
			// SetSpeed checks the same three conditions, so audio, position and the animator speed
			// parameter agree on whether the mover advances this frame.
			if (IsHaveTarget() && !isPaused && CanMove())
			{
				if (audioSource != null && !audioSource.isPlaying)
				{
					audioSource.Play();
				}
				MoverTarget target = targetQueue.Peek();
				SetOrientation(this.transform.position, target.GetPosition());
				Move(target);
				// Completion is tested after the step, so a target reached this frame is removed
				// this frame. Complete runs while the target is still at the head, so GetNextPoint
				// and NextPointIs still see the following target at index 1.
				if (target.IsComplete(this.transform.position))
				{
					target.Complete(this);
					targetQueue.Dequeue();
				}
			}
			else
			{
				if (audioSource != null && audioSource.isPlaying)
				{
					audioSource.Stop();
				}
			}
			SetSpeed();
			this.UpdateAnimatorSpeed();
		}

		/// <summary>
		/// Sets the speed.
		/// </summary>
		public virtual void SetSpeed()
		{
			if (animator == null)
			{
				return;
			}
			if (IsHaveTarget() && !isPaused && CanMove())
			{
				animator.SetFloat("speed", speed);
			}
			else
			{
				animator.SetFloat("speed", 0.0f);
			}
		}

		/// <summary>
		/// Sets the orientation.
		/// </summary>
		/// <param name="from">From.</param>
		/// <param name="to">To.</param>
		public virtual void SetOrientation(Vector3 from, Vector3 to)
		{
			if (animator == null)
			{
				return;
			}
			Vector2 currentOrientation = (to - from);
			currentOrientation.Normalize();
			// Blends from the previous facing by deltaTime * lerpSpeed, about 0.17 of the way per
			// frame at 60 fps with lerpSpeed 10.
			var orientation = Vector2.Lerp(previousOrientation, currentOrientation, Time.deltaTime * lerpSpeed);
			// Sharp turns skip the blend: from (1, 0) to (0, 1) the dot product is 0, which is
			// below 0.3, so the facing snaps to the new direction.
			if (Vector2.Dot(previousOrientation, currentOrientation) < 0.3f || isLerpOrientation == false)
			{
				orientation = currentOrientation;
			}
			this.animator.SetFloat("v_orientation", orientation.y);
			this.animator.SetFloat("h_orientation", orientation.x);
			previousOrientation = orientation;
		}

		/// <summary>
		/// Move the specified target.
		/// </summary>
		/// <param name="target">Target.</param>
		public virtual void Move(MoverTarget target)
		{
			// Both positions are cast to Vector2, so z becomes 0. MoveTowards never overshoots: it
			// moves speed * deltaTime per frame, e.g. 2 * 0.02 = 0.04 units.
			this.transform.position = Vector3.MoveTowards(
				(Vector2)this.transform.position,
				(Vector2)target.GetPosition(),
				speed * Time.deltaTime
			);
		}

		/// <summary>
		/// Push the specified target.
		/// </summary>
		/// <param name="target">Target.</param>
		public virtual void Push(MoverTarget target)
		{
			targetQueue.Enqueue(target);
		}

		/// <summary>
		/// Push the specified targets.
		/// </summary>
		/// <param name="targets">Targets.</param>
		public virtual void Push(MoverTarget[] targets)
		{
			for (int i = 0; i < targets.Length; i++)
			{
				this.Push(targets[i]);
			}
		}

		/// <summary>
		/// Clear this instance.
		/// </summary>
		public virtual void Clear()
		{
			targetQueue.Clear();
		}

		/// <summary>
		/// Determines whether this instance is have target.
		/// </summary>
		/// <returns><c>true</c> if this instance is have target; otherwise, <c>false</c>.</returns>
		public virtual bool IsHaveTarget()
		{
			return targetQueue.Count > 0;
		}

		/// <summary>
		/// Determines whether this instance is moving.
		/// </summary>
		/// <returns><c>true</c> if this instance is moving; otherwise, <c>false</c>.</returns>
		public virtual bool IsMoving()
		{
			// CanMove is not consulted, so a locked worker with queued targets still reports
			// moving.
			return !IsPaused() && IsHaveTarget();
		}

		/// <summary>
		/// Looks at.
		/// </summary>
		/// <param name="target">Target.</param>
		public virtual void LookAt(Vector3 target)
		{
			if (animator == null)
			{
				return;
			}
			Vector2 orientation = (target - this.transform.position);
			orientation.Normalize();
			this.animator.SetFloat("v_orientation", orientation.y);
			this.animator.SetFloat("h_orientation", orientation.x);
		}

		/// <summary>
		/// Updates the speed.
		/// </summary>
		public void UpdateSpeed()
		{
			speed = character.GetCurrentSpeed();
		}

		/// <summary>
		/// Updates the animator speed.
		/// </summary>
		public void UpdateAnimatorSpeed()
		{
			if (animator != null)
			{
				animator.speed = character.GetAnimatorSpeed();
			}
		}

		/// <summary>
		/// Moves to.
		/// </summary>
		/// <param name="gameObject">Game object.</param>
		/// <param name="slotIdx">Slot index.</param>
		public virtual void MoveTo(GameObject gameObject, int slotIdx = 0)
		{
			speed = character.GetCurrentSpeed();
			PathAdvancedRequestEvent request = new PathAdvancedRequestEvent()
			{
				from = this.gameObject,
				to = gameObject,
				slot = slotIdx
			};
			Publish(request);
			// The result is read as soon as Publish returns, so a handler must fill it during the
			// publish; with no result or an invalid path, nothing is queued.
			if (request.result != null)
			{
				if (request.result.IsValid())
				{
					for (int i = 0; i < request.result.walkPoints.Length; i++)
					{
						// Each advanced target also keeps the whole path result. Points go behind
						// the existing queue, so a caller that wants only this path must call
						// Clear first.
						this.Push(new MoverTargetPathPosition(request.result.walkPoints[i], request.result));
					}
				}
			}
		}

		/// <summary>
		/// Moves to position.
		/// </summary>
		/// <param name="targetVec3">Target vec.</param>
		public virtual void MoveTo(Vector3 targetVec3)
		{
			speed = character.GetCurrentSpeed();
			PathRequestEvent request = new PathRequestEvent()
			{
				from = this.transform.position,
				to = targetVec3
			};
			Publish(request);
			if (request.result.IsValid())
			{
				for (int i = 0; i < request.result.walkPoints.Length; i++)
				{
					this.Push(new MoverTargetPosition(request.result.walkPoints[i]));
				}
			}
		}

		/// <summary>
		/// Gets the next point.
		/// </summary>
		/// <returns>The next point.</returns>
		public virtual MoverTarget GetNextPoint()
		{
			// ToArray lists targets in dequeue order: index 0 is the current target and index 1
			// the one after it; fewer than two targets gives null.
			MoverTarget[] points = targetQueue.ToArray();
			if (points.Length > 1)
			{
				return points[1];
			}
			return null;
		}

		/// <summary>
		/// Nexts the point is.
		/// </summary>
		/// <returns><c>true</c>, if point is was nexted, <c>false</c> otherwise.</returns>
		/// <param name="point">Point.</param>
		public virtual bool NextPointIs(PathPoint point)
		{
			MoverTarget[] points = targetQueue.ToArray();
			if (points.Length > 1)
			{
				if (Vector2.Distance(points[1].GetPosition(), point.transform.position) < 0.01f)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Toggles the pause.
		/// </summary>
		/// <param name="paused">If set to <c>true</c> paused.</param>
		public virtual void TogglePause(bool paused)
		{
			// Sets the pause state to paused rather than flipping it.
			isPaused = paused;
		}

		/// <summary>
		/// Skips the point.
		/// </summary>
		public virtual void SkipPoint()
		{
			// The queue must hold a target, because Queue.Dequeue throws when it is empty.
			targetQueue.Dequeue();
		}

		/// <summary>
		/// Determines whether this instance is paused.
		/// </summary>
		/// <returns><c>true</c> if this instance is paused; otherwise, <c>false</c>.</returns>
		public virtual bool IsPaused()
		{
			return isPaused;
		}

	}
}
