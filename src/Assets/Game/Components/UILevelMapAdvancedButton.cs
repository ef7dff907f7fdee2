using UnityEngine;
using UnityEngine.UI;
using GartaLin.Classes;
using GartaLin.Services;

namespace Assets.Game.Components
{
    /// <summary>
    /// A level's button on the map. The first level is always open; another one opens once the
    /// profile holds its key. Pressing an open level loads its scene.
    /// </summary>
    public class UILevelMapAdvancedButton : MonoBehaviour
    {
        public int levelId;

        public static string GetLevelKey(int levelId)
        {
            return "level_open_" + levelId;
        }

        public bool IsOpened()
        {
            UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile();
            return levelId == 1 || profile.GetStorageBool(profile.MODE_PREFIX(GetLevelKey(levelId)));
        }

        public void Start()
        {
            GetComponent<Button>().interactable = IsOpened();
        }

        public void OnClick()
        {
            if (!IsOpened()) return;
            SoundManager.GetInstance().PlaySound("assign");
            PreloaderService.instance.LoadScene("level" + levelId);
        }
    }
}
