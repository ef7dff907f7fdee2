/*
 * Shows a single-button message window, reachable through a static instance that Awake sets before
 * it deactivates the object. ShowDialog opens the window, then writes the text; Ok plays a sound
 * and closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GartaLin.Classes;
using GartaLin.Services;
using uFrame.Kernel;


namespace GartaLin.Components
{
	public class UIMessageWindow : BaseWindow
	{
		public static UIMessageWindow instance;

		public UIMessageWindow()
		{

		}

		public override void Awake()
		{
			base.Awake();
			UIMessageWindow.instance = this;
			gameObject.SetActive(false);
		}


		public void Ok()
		{
			SoundManager.GetInstance().PlaySound("assign");
			Hide();
		}

		public void ShowDialog(string text)
		{
			Show();

			// The label is looked up by its child path on every call, so renaming the
			// "window/list/Text" hierarchy breaks this lookup.
			Text textView = transform.Find("window/list/Text").GetComponent<Text>();
			textView.text = text;
		}
	}
}
