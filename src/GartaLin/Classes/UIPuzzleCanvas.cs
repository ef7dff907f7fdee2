/*
 * Shows the localized puzzle name for the current scene and offers a Back action that loads the
 * map scene.
 */
using System;
using UnityEngine;
using GartaLin.Components;
using GartaLin.Services;

namespace GartaLin.Classes {
	public class UIPuzzleCanvas : MonoBehaviour {

		public TextMesh  textMesh;

		public  void Awake()
		{
			// The level number is the second underscore-separated part of the scene name. For
			// example, "puzzle_3" gives the key "puzzle_name_3".
			int loadedLevel = Int32.Parse(Application.loadedLevelName.Split (new[]{'_'})[1]);
			textMesh.text = TR._ ("puzzle_name_" + loadedLevel);
		}

		public void Back()
		{
			if (PreloaderService.instance != null)
			{
                PreloaderService.instance.LoadScene(UIGlobalMapWindow.GetMapScene(),true);
			}
		}
	}
}
