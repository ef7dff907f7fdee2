/*
 * LivingBuilding subclass that adds no behavior of its own.
 */
using UnityEngine;
using GartaLin.Components;

namespace GartaLin.Classes
{
	public class MainBuilding : LivingBuilding
	{
		public MainBuilding()
		{
			
		}
	}
}
