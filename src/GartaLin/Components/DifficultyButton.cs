using UnityEngine;
using UnityEngine.UI;
using GartaLin.Classes;

namespace GartaLin.Components
{
    /// <summary>The main menu's difficulty button: its label shows the current profile's game mode.</summary>
    public class DifficultyButton : MonoBehaviour
    {
        public void Start()
        {
            Setup();
        }

        public void Setup()
        {
            UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile(false);
            eGameMode mode = profile != null ? profile.GetGameMode() : eGameMode.UNKNOWN;
            GetComponentInChildren<Text>().text = TR._("ui.difficulty." + mode.ToString().ToLower());
        }
    }
}
