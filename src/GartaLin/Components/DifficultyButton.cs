using UnityEngine;
using GartaLin.Classes;

namespace GartaLin.Components
{
    /// <summary>
    /// The main menu's difficulty button. It has one child label per game mode, named as the mode;
    /// only the current profile's is shown, so each label keeps its own translation.
    /// </summary>
    public class DifficultyButton : MonoBehaviour
    {
        public void Start()
        {
            Setup();
        }

        /// <summary>Sets up the button in the scene, if there is one, after the current profile changed.</summary>
        public static void Refresh()
        {
            DifficultyButton button = FindObjectOfType<DifficultyButton>();
            if (button != null)
            {
                button.Setup();
            }
        }

        public void Setup()
        {
            UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile(false);
            string mode = (profile != null ? profile.GetGameMode() : eGameMode.UNKNOWN).ToString();
            foreach (Transform label in transform)
            {
                label.gameObject.SetActive(label.name == mode);
            }
        }
    }
}
