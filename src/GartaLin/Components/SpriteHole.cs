/*
 * Drives a black overlay sprite whose material receives one or two highlighted world points and a
 * size. Points come from objects tagged StartHighlight when the kernel loads, or from ShowHoleCmd
 * messages. They are stored in x1, y1, x2, y2 and radius and converted to viewport values. Update
 * sends them again each frame while radius is positive, so the values follow the camera. Show and
 * Hide fade the alpha; Hide also zeroes radius and deactivates the object.
 */
using System.Collections;

using UnityEngine;

using uFrame.Kernel;
using UniRx;

using GartaLin.Classes;
using GartaLin.Services;

namespace GartaLin.Components
{
	/// <summary>
	/// Hide Hole message.
	/// </summary>
	public class HideHoleCmd {}

	/// <summary>
	/// Show Hole message.
	/// </summary>
	public class ShowHoleCmd {
		/// <summary>
		/// The game object to which the hole should point.
		/// </summary>
		public GameObject target;
		/// <summary>
		/// The position to which the hole should point (only used when target is null).
		/// </summary>
		public Vector3 position;
	}

	/// <summary>
	/// Sprite hole.
	/// </summary>
	public class SpriteHole : uFrameComponent 
	{
		/// <summary>
		/// The renderer.
		/// </summary>
		new SpriteRenderer renderer;
		/// <summary>
		/// The material.
		/// </summary>
		private Material material;

		/// <summary>
		/// The position 1.
		/// </summary>
		public float x1, x2; 
		/// <summary>
		/// The y coordinate 1.
		/// </summary>
		public float y1, y2;
		/// <summary>
		/// The radius.
		/// </summary>
		public float radius;
		/// <summary>
		/// The original alpha.
		/// </summary>
		private float originalAlpha;

		/// <summary>
		/// Awake this instance.
		/// </summary>
		public void Awake()
		{
			renderer = GetComponent<SpriteRenderer>();
			// renderer.material gives this object its own material instance, so the SetFloat calls
			// change only this overlay; originalAlpha is the peak opacity for both fades.
			material = renderer.material;
			originalAlpha = renderer.color.a;

			// Starting the level fades the overlay out; unlike the other handlers, this one does
			// not stop running coroutines first.
			this.OnEvent<LevelGameStart>().Subscribe(x => {
				StartCoroutine(Hide());
			});

			this.OnEvent<HideHoleCmd>().Subscribe( x => {
				StopAllCoroutines();
				StartCoroutine(Hide());
			});

			this.OnEvent<ShowHoleCmd>().Subscribe( x => {
				// Stopping coroutines cancels a running Hide, which would otherwise zero radius
				// and deactivate the object after this show.
				StopAllCoroutines();
				gameObject.SetActive(true);

				Vector3 position = Vector3.zero;
				// A ResourceMapEntity supplies its FX position and other objects use their
				// transform; the command's position is used only when target is null.
				if(x.target != null) {
					position = x.target.GetComponent<ResourceMapEntity>() != null ?
						x.target.GetComponent<ResourceMapEntity>().GetFXPosition() :
						x.target.transform.position;
				} else {
					position = x.position;
				}
				ShowHole(position.x, position.y, 3);

				StartCoroutine(Show());
			});
		}
			
		/// <summary>
		/// Kernels the loaded.
		/// </summary>
		public override void KernelLoaded()
		{
			base.KernelLoaded();
			var startHighlights = GameObject.FindGameObjectsWithTag("StartHighlight");
			// Only the first two tagged objects are used; with none, the fields keep their current
			// values.
			if(startHighlights.Length == 1) {
				Vector3 firstHighlight = startHighlights[0].GetComponent<ResourceMapEntity>() != null ?
                    startHighlights[0].GetComponent<ResourceMapEntity>().GetFXPosition() :
					startHighlights[0].transform.position;
				ShowHole(firstHighlight.x, firstHighlight.y, 3);
			} else if(startHighlights.Length > 1) {
				Vector3 firstHighlight = startHighlights[0].GetComponent<ResourceMapEntity>() != null ?
                    startHighlights[0].GetComponent<ResourceMapEntity>().GetFXPosition() :
					startHighlights[0].transform.position;
				Vector3 secondHighlight = startHighlights[1].GetComponent<ResourceMapEntity>() != null ?
                    startHighlights[1].GetComponent<ResourceMapEntity>().GetFXPosition() :
					startHighlights[1].transform.position;
				ShowHole(firstHighlight.x, firstHighlight.y, secondHighlight.x, secondHighlight.y, 3);
			}
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		public void Update()
		{
            // radius 0 is the hidden state set by Hide, so nothing is sent again while hidden.
            if (radius > 0)
            {
                ShowHole(x1, y1, x2, y2, radius);
            }
		}
		/// <summary>
		/// Show the hole at the given position (from bottom-left to top-right (!) rectangle).
		/// </summary>
		/// <param name="x">The x coordinate (bottom-left corner).</param>
		/// <param name="y">The y coordinate (bottom-left corner).</param>
		/// <param name="radius">Radius (to the top-right rectangle corner).</param>
		public void ShowHole(float x, float y, float radius)
		{
			x1 = x;
			// Both points are equal, so a single-target hole is a two-point hole whose ends
			// coincide.
			x2 = x;
			y1 = y;
			y2 = y;
			this.radius = radius;

			Vector3 position = Camera.main.WorldToViewportPoint(new Vector3(x, y, 0));
			// The size is the viewport span of radius world units, taken as a difference from the
			// origin. With an orthographic camera of size 5 and radius 3, the height is 3 / 10 =
			// 0.3. Abs removes the sign left by the subtraction order.
			Vector3 size = Camera.main.WorldToViewportPoint(new Vector3(0, 0, 0)) - Camera.main.WorldToViewportPoint(new Vector3(radius, radius, 0));

			material.SetFloat("_PosX1", position.x);
			material.SetFloat("_PosY1", position.y);
			material.SetFloat("_PosX2", position.x);
			material.SetFloat("_PosY2", position.y);
			material.SetFloat("_Width", Mathf.Abs(size.x));
			material.SetFloat("_Height", Mathf.Abs(size.y));
		}

		/// <summary>
		/// Show the hole spanning two given positions.
		/// </summary>
		/// <param name="x1">The x coordinate of the first position.</param>
		/// <param name="y1">The y coordinate of the first position.</param>
		/// <param name="x2">The x coordinate of the second position.</param>
		/// <param name="y2">The y coordinate of the second position.</param>
		/// <param name="radius">Radius (to the top-right rectangle corner).</param>
		public void ShowHole(float x1, float y1, float x2, float y2, float radius)
		{
			this.x1 = x1;
			this.x2 = x2;
			this.y1 = y1;
			this.y2 = y2;
			this.radius = radius;

			Vector3 position1 = Camera.main.WorldToViewportPoint(new Vector3(x1, y1, 0));
			Vector3 position2 = Camera.main.WorldToViewportPoint(new Vector3(x2, y2, 0));
			Vector3 size = Camera.main.WorldToViewportPoint(new Vector3(0, 0, 0)) - Camera.main.WorldToViewportPoint(new Vector3(radius, radius, 0));

			material.SetFloat("_PosX1", position1.x);
			material.SetFloat("_PosY1", position1.y);
			material.SetFloat("_PosX2", position2.x);
			material.SetFloat("_PosY2", position2.y);
			material.SetFloat("_Width", Mathf.Abs(size.x));
			material.SetFloat("_Height", Mathf.Abs(size.y));
		}

		/// <summary>
		/// Show this instance.
		/// </summary>
		public IEnumerator Show()
		{
            Debug.Log("Show hole!");
			gameObject.SetActive(true);
			float t = 0;
			while (t < 1f)
			{
				renderer.color = new Color(0f, 0f, 0f, Mathf.Lerp(0f, originalAlpha, t));
				// t advances by twice the unscaled frame time, so the fade lasts about half a
				// second and still runs when Time.timeScale is 0.
				t += Time.unscaledDeltaTime * 2;
				yield return null;
			}
		}

		/// <summary>
		/// Hide this instance.
		/// </summary>
		public IEnumerator Hide()
		{
			float t = 0;
			while (t < 1f)
			{
				renderer.color = new Color(0f, 0f, 0f, Mathf.Lerp(originalAlpha, 0f, t));
				t += Time.unscaledDeltaTime * 2;
				yield return null;
			}
			// Zeroing radius stops Update from sending positions before the object is switched
			// off.
			radius = 0f;
			gameObject.SetActive(false);
		}
	}
}
