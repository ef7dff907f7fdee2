using UnityEngine;
using UnityEngine.UI;
using GartaLin.Classes;
using GartaLin.Services;

namespace GartaLin.Components
{
    /// <summary>
    /// Asks for a new profile's name. Create makes the profile from the typed name, selects it, saves
    /// and refreshes the profile display; a blank name or one already taken keeps the window open.
    /// </summary>
    public class UIProfileCreateWindow : BaseWindow
    {
        public static UIProfileCreateWindow instance;
        public InputField nameField;

        public override void Awake()
        {
            instance = this;
            base.Awake();
            gameObject.SetActive(false);
        }

        public override void Show()
        {
            base.Show();
            nameField.text = string.Empty;
        }

        public void Create()
        {
            SoundManager.GetInstance().PlaySound("assign");
            UserProfileManager manager = UserProfileManager.GetInstance();
            string name = nameField.text.Trim();
            if (name.Length == 0 || manager.GetProfile(name) != null)
            {
                return;
            }

            manager.CreateProfile(name);
            manager.SelectProfile(manager.profiles[manager.profiles.Length - 1]);
            manager.Save();
            UIProfileDisplay.instance.Refresh();
            DifficultyButton.Refresh();
            Hide();
        }
    }
}
