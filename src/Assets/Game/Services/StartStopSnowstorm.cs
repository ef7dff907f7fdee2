/*
 * Plain message classes signalling a snowstorm start, with tap count and type, or a stop.
 */
using UnityEngine;

namespace Assets.Game.Services
{
	public class StartSnowStormEvent {
		public int tapCount;
		public string type;
	}
	public class StopSnowStormEvent {

	}
}
