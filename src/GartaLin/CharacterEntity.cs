/*
 * Base map character: Awake ensures a Mover component and creates a Brain bound to this character.
 * Each OnUpdate then ticks the brain, and each animator event is forwarded to it. The speed
 * getters return fixed defaults that subclasses can override.
 */
using GartaLin.Interfaces;
using UnityEngine;
using UnityEngine.AI;

namespace GartaLin
{
	public class CharacterEntity : MapEntity, IMoveableCharacter
	{
		//---
		public Mover mover;
		public Brain brain;
		public float defaultSpeed = 1.0f;

		//---
		public CharacterEntity() : base()
        {

        }

		//----
		public override void Awake()
		{
			base.Awake();
			//---
			mover = gameObject.GetComponent<Mover>();
			// A Mover already on the GameObject is reused, and one is added only when none exists.
			if (mover == null)
            {
				mover = gameObject.AddComponent<Mover>();
            }

			brain = new Brain(this);
		}

        public virtual Task GetCurrentTask()
        {
			return null;
        }

		public Vector3 GetHintPosition()
        {
			// With a SpriteRenderer, the hint sits above the position at the sprite's bounds max
			// y: max y 2 at (3,0,0) gives (3,2,0). Without one, it sits one unit up.
			return GetComponent<SpriteRenderer>()!= null ? Vector3.up * GetComponent<SpriteRenderer>().sprite.bounds.max.y + transform.position : transform.position + Vector3.up * 1.0f;
        }

		public override void KernelLoaded()
		{
			base.KernelLoaded();
		}

		//------
		public override void OnUpdate()
		{
			base.OnUpdate();
			brain.Update();
		}

		public virtual float GetCurrentSpeed()
        {
			return defaultSpeed;
        }

		public virtual float GetAnimatorSpeed()
        {
			return 1.0f;
        }
		public virtual float GetInteractionSpeed()
        {
			return 1.0f;
        }

		public override void OnAnimatorEvent(string ev)
		{
			base.OnAnimatorEvent(ev);
			brain.SendEvent(ev);
		}

	}
}
