/*
 * Changes the game language and refreshes the text that depends on it. SelectLanguage switches the
 * translation database and saves the code to PlayerPrefs. It then re-translates every
 * TextTranslated, updates the language button sprite and the profile label, and closes the window.
 */
using UnityEngine;
using GartaLin.Services;
using uFrame.Kernel;

namespace GartaLin.Components
{
	public class UISelectLanguageWindow : BaseWindow
	{
		public UISelectLanguageWindow()
		{
		}

		public override void Awake()
		{
			base.Awake();
			gameObject.SetActive(false);
		}

		public override void Show()
		{
			base.Show();
		}

		public void SelectLanguage(string language)
		{
			TranslationsDataBase.SelectLanguage(language);
			// Saving under "lang_code" keeps the choice across restarts.
			PlayerPrefs.SetString("lang_code", language);
			PlayerPrefs.Save();

			// FindObjectsOfTypeAll also returns inactive objects, so hidden windows get the new
			// language before they are next opened.
			TextTranslated[] textTranslated = Resources.FindObjectsOfTypeAll<TextTranslated>();
			foreach (TextTranslated text in textTranslated)
				text.Translate();

			// FindObjectOfType only finds active objects. A UILanguageButton and a
			// UIProfileDisplay must both be active here, or the call on a null result throws.
			GameObject.FindObjectOfType<UILanguageButton>().UpdateSprite();
			GameObject.FindObjectOfType<UIProfileDisplay>().Refresh();
			Hide();
		}
	}
}
