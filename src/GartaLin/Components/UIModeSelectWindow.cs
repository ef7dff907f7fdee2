/*
 * Lets the player pick a game mode and stores it on the current profile. The three button handlers
 * map to modes: Hard gives SUPERHARD, Normal gives CHALLENGE, and Relax gives RELAX. Select then
 * saves the profile, refreshes the difficulty button if one is in the scene, and closes the
 * window.
 */
using UnityEngine;
using GartaLin.Classes;
using GartaLin.Services;
using uFrame.Kernel;
using UFrame;

namespace GartaLin.Components
{
	public class UIModeSelectWindow : BaseWindow
	{
		public static UIModeSelectWindow instance;

		public UIModeSelectWindow()
		{

		}

		public override void Awake()
		{
			base.Awake();
			UIModeSelectWindow.instance = this;
			gameObject.SetActive(false);
		}

        public override void Show()
        {
            base.Show();
        }

        public void SelectHard()
		{
			Select(GartaLin.Classes.eGameMode.SUPERHARD);
		}

		public void SelectNormal()
		{
			Select(GartaLin.Classes.eGameMode.CHALLENGE);
		}

		public void SelectRelax()
		{
			Select(GartaLin.Classes.eGameMode.RELAX);
		}

		public void Select(GartaLin.Classes.eGameMode mode)
		{
			UserProfileManager.GetInstance().GetCurrentProfile(true).SetGameMode(mode);
			// The profile is saved right away, so the choice persists even if the game exits
			// before any later save.
			UserProfileManager.GetInstance().Save();

			// FindObjectOfType returns only one active DifficultyButton, and null when none is
			// active; the null check lets this window work on screens that have no such button.
			DifficultyButton button = GameObject.FindObjectOfType<DifficultyButton>();
			if (button != null)
				button.Setup();

			Hide();
		}
	}
}
