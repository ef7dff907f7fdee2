/*
 * Fades the brightness of the main camera's NightEffect over about one second. Setup1 goes from 1
 * to 0.8 and Setup2 from 0.8 to 0.6, and each first stops any fade still running. The effect is
 * added to the camera with this shader on first use.
 */
using UnityEngine;
using System.Collections;

namespace GartaLin.Classes
{
	public class NightEntity : Entity
	{
		public Shader shader;

	    public NightEntity()
	    {
	        
	    }
	    
	    public void Setup1()
		{
			StopAllCoroutines();
			StartCoroutine(_Setup(1f, 0.8f));
		}
		
		public void Setup2()
		{
			StopAllCoroutines();
			StartCoroutine(_Setup(0.8f, 0.6f));
		}
		
		IEnumerator _Setup(float start, float end)
		{
			NightEffect effect = Camera.main.gameObject.GetComponent<NightEffect>();
			if(effect == null)
			{
				effect = Camera.main.gameObject.AddComponent<NightEffect>();
				effect.shader = shader;
				effect.enabled = true;
			}
			
			effect.brightness = start;
			
			float duration = 1f;
			
			while(duration > 0)
			{
				duration -= Time.deltaTime;
				
				// 1 - duration climbs from 0 toward 1 as time passes. Lerp clamps any overshoot,
				// and the line after the loop sets the exact end value.
				effect.brightness = Mathf.Lerp(start, end, 1-duration);
				
				yield return null;
			}
			
			effect.brightness = end;
		}
	}
}
