/*
 * Tooltip that shows an icon from SpriteDatabase and translated text. It finds both components in
 * Awake, which must run before Setup.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Utils;

namespace GartaLin.Components
{
	public class UIDialogueTooltip : MonoBehaviour
	{
	    private Image icon;

	    private Text text;

	    public void Awake()
	    {
	    	icon = transform.Find("icon/Image").GetComponent<Image>();
	    	text = transform.Find("back/Text").GetComponent<Text>();
	    }

	    public void Setup(string icon, string text){
	    	this.icon.sprite = SpriteDatabase.GetSprite(icon);
	    	this.text.text = TR._(text);
	    }
	}
}
