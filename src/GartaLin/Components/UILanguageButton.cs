/*
 * Shows the sprite whose asset name equals the current language code. The first match wins, and
 * with no match the image keeps its sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Components
{
    public class UILanguageButton : MonoBehaviour
    {
        public Sprite[] sprites;
        public Image image;

        public void Start()
        {
            UpdateSprite();
        }

        public void UpdateSprite()
        {
            foreach (var sprite in sprites)
            {
                if (sprite.name == TranslationsDataBase.lang)
                {
                    image.sprite = sprite;
                    break;
                }
            }
        }
    }
}
