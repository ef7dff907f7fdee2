/*
 * On Awake, this component only calls TranslationsDataBase.SelectLanguage, so the language is
 * chosen when its object wakes.
 */
using GartaLin.Services;
using GartaLin.Utils;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;


namespace GartaLin.Classes
{
    /// <summary>
    /// Window title setting.
    /// </summary>
    public class WindowTitleSetting : MonoBehaviour
    {
        private void Awake()
        {
            TranslationsDataBase.SelectLanguage();
        }
    }
}
