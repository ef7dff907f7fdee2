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
			string[] strings = achievementText.Split(new char[]{':'});
			if(strings.Length > 1){
				titleText.text = strings[0];
				descriptionText.text = strings[1];
			}
			Show();
		}
	}
}
