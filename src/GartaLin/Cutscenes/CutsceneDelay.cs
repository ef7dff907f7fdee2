/*
 * Cutscene that only waits a set number of seconds, five by default, then finishes.
 */
using System.Collections;
using System.Collections.Generic;
using GartaLin.Classes;
using GartaLin.Components;
using UnityEngine;

namespace GartaLin.Cutscenes
{
	public class CutsceneDelay : Cutscene
	{
		public float delay = 5;
		
		private void Awake()
		{
		}
		
		public override IEnumerator RunSceneFinal()
		{
			yield return new WaitForSeconds(delay);
		}
	}
}
