/*
 * Shows the top five leaderboard rows for the current level in three parallel text columns. Show
 * fetches the scoreboard from UILeaderboardWindow for the LevelSettingsService's current level. It
 * fills the table before calling base.Show, and the row for the current record is bolded.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using uFrame.Kernel;
using GartaLin.Services;
using GartaLin.Classes;


namespace GartaLin.Components
{
	public class UISimpleLeaderboardWindow : BaseWindow
	{
		public static UISimpleLeaderboardWindow instance;
		public Text[] profileColumn;
		public Text[] timeColumn;
		public Text[] scoreColumn;

		public UISimpleLeaderboardWindow()
		{
		}

		public override void Awake()
		{
			base.Awake();
			gameObject.SetActive(false);

			// The instance is set after the object is deactivated; Awake has already run by then,
			// so the reference is still valid.
			UISimpleLeaderboardWindow.instance = this;
		}

		public override void Show()
		{
			UILeaderboardWindow.sScoreRecord[] scoreBoard = UILeaderboardWindow.GetScoreBoard(uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel);
			// The table is filled before the window becomes visible, so old values never show.
			FillTable(scoreBoard);
			base.Show();
		}

		public void FillTable(UILeaderboardWindow.sScoreRecord[] records)
		{
			// Exactly five rows are always written. The record array and all three column arrays
			// need at least five entries, or an index out of range is thrown.
			for (int i = 0; i < UILeaderboardWindow.c_min_rows; ++i)
			{
				profileColumn[i].text = records[i].profile;
				// The same current flag sets the style in all three columns, so the whole row is
				// bold or the whole row is normal.
				profileColumn[i].fontStyle = (records[i].current ? FontStyle.Bold : FontStyle.Normal);
				timeColumn[i].text = UILeaderboardWindow.FormatTime(records[i].time);
				timeColumn[i].fontStyle = (records[i].current ? FontStyle.Bold : FontStyle.Normal);
				// The "N0" format rounds to whole numbers and adds the culture's group separators;
				// for example, 12345 becomes "12,345" under an English culture.
				scoreColumn[i].text = records[i].score.ToString("N0");
				scoreColumn[i].fontStyle = (records[i].current ? FontStyle.Bold : FontStyle.Normal);
			}
		}
	}
}
