/*
 * A single icon-and-number cell. Awake takes the first Image and Text on this object or its
 * children, and the setters then swap the sprite (looked up by path), the text and the color.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Utils;

namespace GartaLin.Components
{
    public class UIHintResourceSlot : MonoBehaviour
    {
        Image icon;
        Text text;

        public void Awake()
        {
            icon = GetComponentInChildren<Image>();
            text = GetComponentInChildren<Text>();
        }
        
        public void SetIcon(string path)
        {
            icon.sprite = SpriteDatabase.GetSprite(path);
        }

        public void SetText(string text)
        {
            this.text.text = text;
        }

        public void SetTextColor(Color color)
        {
            text.color = color;
        }
    }
}
