/*
 * Flashes a point light in the pedestal's colour. Pulsate starts a coroutine that raises a shared
 * intensity to the high value and then lowers it to the low value, each over roughly half a
 * metronome interval. Update copies that intensity to the light every frame.
 */
using UnityEngine;
using System.Collections;

public class PedestalPulsate : MonoBehaviour
{

	[SerializeField] MeshRenderer pedestalLight = null;
	[SerializeField] MetronomePro metronomePro = null;
	[SerializeField] Light pointLight = null;
	[SerializeField] float pointLight_low = 0;
	[SerializeField] float pointLight_high = 0;

	float pointLight_current;

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		pointLight.intensity = pointLight_current;
	}

	public void Pulsate()
	{
		pointLight.color = pedestalLight.material.color;
		StartCoroutine(Pulsation());
	}

	IEnumerator Pulsation()
	{
		double duration = metronomePro.interval / 2;
		float lerp = 0;
		// Lerping from the current value with a growing t eases the change in; each loop ends once
		// within 0.05 of its goal and then snaps to it.
		while(pointLight_high - pointLight_current > 0.05f)
		{
			lerp += Time.deltaTime / (float)duration;
			pointLight_current = Mathf.Lerp(pointLight_current, pointLight_high, lerp);
			yield return null;
		}
		pointLight_current = pointLight_high;

		lerp = 0;
		while(pointLight_current - pointLight_low > 0.05f)
		{
			lerp += Time.deltaTime / (float)duration;
			pointLight_current = Mathf.Lerp(pointLight_current, pointLight_low, lerp);
			yield return null;
		}
		pointLight_current = pointLight_low;

	}

}
