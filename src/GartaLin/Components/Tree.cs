/*
 * Tree entity whose Update, in play mode only, sways its material's "_Skew" property with a sine
 * of real time scaled by skewAmount.
 */
using UnityEngine;

namespace GartaLin.Components
{
	[ExecuteInEditMode]
	public class Tree : MapEntity
	{
		public float scaleAmount = 1f;

		public float skewAmount = 2f;

		[HideInInspector]
		public int _instanceId;

		private SpriteRenderer renderer;

		private Material material;

		public float rndScaleAmount;

		public float rndColorAmount;

		public bool isRndFlip;

		public override void Awake ()
		{
			base.Awake();
			// Disabled at Awake, so Update runs only after something enables the component again.
			enabled = false;
		}

		public override void Update ()
		{
			if(Application.isPlaying == true)
			{
				material.SetFloat("_Skew",Mathf.Sin(Time.realtimeSinceStartup)*skewAmount);
			}
		}
	}
}
