/*
 * Replaces the Image's sprite with one loaded from ce_path, but only when a file exists at path.
 * Otherwise the existing sprite stays.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

namespace GartaLin.Components
{
	public class UIFileSprite : MonoBehaviour
	{
		public string path;

		public string ce_path;
		
		private Image image;
		
		public void Awake()
		{
			image = GetComponent<Image>();
			if(image != null && File.Exists(PathUtils.GetPath(path)) == true)
			{
				image.sprite = SplashPlayer.GetSprite(PathUtils.GetPath(ce_path));
			}
		}
	}
}
