/*
 * Achievement popup reached through a static instance that starts hidden; ShowAdvanced fills the
 * title and description from one colon-separated string.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Services;

namespace GartaLin.Components
{
	public class UIAchievementsPanel : BaseWindow
	{
		public static UIAchievementsPanel instance;

		public Text titleText;
		public Text descriptionText;

		public override void Awake ()
		{
			base.Awake();
			gameObject.SetActive(false);
			instance = this;
		}

		public void ShowAdvanced(string achievementText){
			// For "Title:Desc:More" this gives Title and Desc, and the third part is ignored. A
			// string with no colon leaves both texts unchanged, but the panel is still shown.
			string[] parts = achievementText.Split(new char[]{':'});
			if(parts.Length > 1){
				titleText.text = parts[0];
				descriptionText.text = parts[1];
			}
			Show();
		}
	}
}
