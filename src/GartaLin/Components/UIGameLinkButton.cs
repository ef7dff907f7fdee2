/*
 * Button that opens its url when clicked and can take its image from a runtime texture.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Components
{
	public class UIGameLinkButton : MonoBehaviour
	{
		public string url;

		private void Awake ()
		{
			GetComponent<Button>().onClick.AddListener(this.OnButtonClick);
		}

		private void OnButtonClick ()
		{
			// A null or empty url makes the click do nothing.
			if(string.IsNullOrEmpty(url) == false)
			{
				Application.OpenURL(url);
			}
		}

		public void SetupTexture(Texture2D texture){
			// The sprite covers the whole texture, with its pivot at the bottom-left corner.
			Sprite sprite = Sprite.Create(texture,new Rect(0,0,texture.width,texture.height),Vector2.zero);
			GetComponent<Image>().sprite = sprite;
		}
	}
}
