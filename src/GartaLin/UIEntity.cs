/*
 * A base for UI components. Update forwards to OnUpdate, so subclasses override OnUpdate rather
 * than Update.
 */
using UnityEngine;
using uFrame.Kernel;

namespace GartaLin {
	public class UIEntity : uFrameComponent {

		public virtual void Awake()
		{
			
		}

		public virtual void Start ()
		{
			
		}

		public virtual void Update()
		{
			OnUpdate ();
		}

		public virtual void OnUpdate()
		{
			
		}
	}
}
