/*
 * Shows the current profile's name in a child Text and opens profile selection on request. Awake
 * caches the label and clears it. Refresh fills it from the profile manager, leaving it blank when
 * there is no current profile.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine.Analytics;


namespace GartaLin.Components
{
	class UIProfileDisplay : MonoBehaviour
	{
		public static UIProfileDisplay instance;
		private Text text;

		public void Awake()
		{
			instance = this;
			// Only the first Text found among the children is used.
			text = GetComponentInChildren<Text>();
			text.text = string.Empty;
		}

		public void Refresh()
		{
			UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile(false);
			text.text = profile != null ? GetProfileString(profile.name) : string.Empty;
		}

		string GetProfileString(string name)
		{
			// The translated "ui.profile.display" string is a format pattern, and the profile name
			// fills its {0} slot. This is why a language change needs a Refresh call.
			return string.Format(TR._("ui.profile.display"), name);
		}

		public void SelectProfile()
		{
			SoundManager.GetInstance().PlaySound("assign");

			// Show runs before RefreshState, so the selection window is open before its state is
			// rebuilt.
			UIProfileSelectWindow.instance.Show();
			UIProfileSelectWindow.instance.RefreshState();
		}
	}
}
