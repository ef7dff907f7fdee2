/*
 * Fades the sprite's alpha from its current value to a requested one over 0.5 seconds using an
 * iTween value tween.
 */
using UnityEngine;

/// <summary>
/// Sprite fader.
/// </summary>
public class SpriteFader : MonoBehaviour
{
	private SpriteRenderer spriteRenderer;
		
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	/// <summary>
	/// Fade the specified alpha.
	/// </summary>
	/// <param name="alpha">Alpha.</param>
	public void Fade(float alpha)
	{
		// Stopping earlier tweens lets a new fade take over partway through.
		iTween.Stop(gameObject);
		iTween.ValueTo(gameObject, iTween.Hash("from", spriteRenderer.color.a, "to", alpha, "time", 0.5f, "onupdate", "OnColorUpdate"));
	}
		
	private void OnColorUpdate(float value)
	{
		spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, value);
	}
}
