/*
 * A UI slot for one resource, with an icon, a text, a star particle effect and a colour punch.
 * Awake finds children named Image, Text and fx-stars-bonus, stops the stars, and records the text
 * colour as the default that PunchColor returns to.
 */
using System;
using GartaLin;
using GartaLin.Utils;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GartaLin {
	public class UIResourceSlot : UIEntity {

		private Image image;
		private Text text;

		public Color defaultColor;

		public ParticleSystem[] pSystems;
		public Resource.eType rType;

		public override void Awake()
		{
			image = transform.Find("Image").GetComponent<Image> ();
			text = transform.Find ("Text").GetComponent<Text> ();

			pSystems = transform.Find("fx-stars-bonus").GetComponentsInChildren<ParticleSystem> ();
			StopEmission ();

			// defaultColor is captured after the lookups, so it is the text colour as authored.
			defaultColor = text.color;
		}

		public void SetIcon(string path)
		{
			image.sprite = SpriteDatabase.GetSprite (path);
		}

		public void SetText(string txt)
		{
			text.text = txt;
		}


		public virtual void StartEmission()
		{
			for (int i = 0; i < pSystems.Length; i++) {
				pSystems [i].Clear (true);
				// Clear plus a tiny Simulate restarts each system from an empty state before Play.
				pSystems [i].Simulate (0.0001f, true, true);
				pSystems [i].Play (true);
			}
		}

		public virtual void StopEmission()
		{
			for (int i = 0; i < pSystems.Length; i++) {
				pSystems [i].Stop (true);
			}
		}

		public void PunchColor(Color color)
		{
			// The slot scale-punches by 0.2. The text goes to the given colour over 0.3 seconds,
			// and a second tween delayed 0.3 seconds brings it back, so the flash lasts about 0.6
			// seconds.
			iTween.PunchScale (this.gameObject, iTween.Hash ("amount", Vector3.one * 0.2f));

			iTween.ValueTo (this.gameObject, iTween.Hash (
				"onupdate", "OnColorTween",
				"time", 0.3f,
				"from", defaultColor,
				"to", color
			));

			iTween.ValueTo (this.gameObject, iTween.Hash (
				"delay", 0.3f,
				"onupdate", "OnColorTween",
				"time", 0.3f,
				"from", color,
				"to", defaultColor
			));
		}

		/// <summary>
		/// iTween calls this by the name given in onupdate, so the method name must stay as it is.
		/// </summary>
		public void OnColorTween(Color value)
		{
			text.color = value;
		}
	}

	public class UIResourceManagerShowFXEvent
	{
		
	}
}
