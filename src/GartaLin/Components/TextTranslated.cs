/*
 * Replaces a Text's content with its translation at Start. The string read in Awake is kept, so
 * each later Translate call works from that source text rather than from an already translated
 * one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Components
{
	public class TextTranslated : uFrame.Kernel.uFrameComponent
	{
		private string _original;

		private Text text;

		public void Awake ()
		{
			text = GetComponent<Text>();
			if(text != null){
				_original = text.text;
			}
		}

		public void Start ()
		{
			Translate();
		}

		public void Translate ()
		{
			if(text != null){
				text.text = TR._(_original);
			}
		}
	}
}
