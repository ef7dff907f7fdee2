/*
 * Fills the prebuilt rows under the "list" child with the manager's profiles, in index order,
 * marking the current one with "> ". Select and Remove take an index into manager.profiles, so
 * each row's buttons must pass that row's own index. After a change both refresh the profile
 * display and the difficulty button. Select then saves and closes the window. Remove redraws the
 * rows and opens the create window once no profile is left.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Classes;
using GartaLin.Services;

namespace GartaLin.Components
{
    /// <summary>
    /// Lists the profiles on its rows (children of "list"); a row selects its profile, its remove
    /// button deletes it, and "new" opens the profile-create window, as does removing the last one.
    /// </summary>
    public class UIProfileSelectWindow : BaseWindow
    {
        public static UIProfileSelectWindow instance;

        public override void Awake()
        {
            instance = this;
            base.Awake();
            gameObject.SetActive(false);
        }

        public void RefreshState()
        {
            UserProfileManager manager = UserProfileManager.GetInstance();
            UserProfile current = manager.GetCurrentProfile(false);
            Transform list = transform.Find("list");
            for (int i = 0; i < list.childCount; i++)
            {
                GameObject row = list.GetChild(i).gameObject;
                // Rows beyond the profile count are hidden, and profiles beyond the row count are
                // not listed.
                row.SetActive(i < manager.profiles.Length);
                if (i < manager.profiles.Length)
                {
                    UserProfile profile = manager.profiles[i];
                    row.GetComponentInChildren<Text>().text = (profile == current ? "> " : "") + profile.name;
                }
            }
        }

        public void Select(int index)
        {
            SoundManager.GetInstance().PlaySound("assign");
            UserProfileManager manager = UserProfileManager.GetInstance();
            manager.SelectProfile(manager.profiles[index]);
            manager.Save();
            UIProfileDisplay.instance.Refresh();
            DifficultyButton.Refresh();
            Hide();
        }

        public void Remove(int index)
        {
            SoundManager.GetInstance().PlaySound("assign");
            UserProfileManager manager = UserProfileManager.GetInstance();
            manager.RemoveProfile(index);
            UIProfileDisplay.instance.Refresh();
            DifficultyButton.Refresh();
            // Redrawing is needed because the remaining profiles shift down one index each.
            RefreshState();
            if (manager.profiles.Length == 0)
            {
                NewProfile();
            }
        }

        public void NewProfile()
        {
            // This window closes first, so only the create window is on screen.
            Hide();
            UIProfileCreateWindow.instance.Show();
        }
    }
}
