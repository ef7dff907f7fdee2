/*
 * Pulses an Image's alpha with a sine wave.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFadeBlink : MonoBehaviour {

	private Image target;

	public float offset = 1;

	public float speed = 1;

	private void Awake(){
		target = GetComponent<Image>();
	}

	private void Update () {
		Color color = target.color;
		// Alpha swings between 0 and 1, at 0.5 when (time + offset) is 0, with a period of
		// 2π/speed. Real time keeps it pulsing while timeScale is 0.
		color.a = (Mathf.Sin((Time.realtimeSinceStartup + offset) * speed) / 2f) + 0.5f;
		target.color = color;
	}
}
