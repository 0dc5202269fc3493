/*
 * Drives a row of eight menu cubes as a spectrum visualiser. Each frame, Update folds the spectrum
 * array held by NowPlaying into eight averaged bands. It then eases each band's smoothed height
 * toward a compressed target, and scales and tints the cubes from those heights. A skin change
 * event starts a coroutine that blends the shared glow colour toward the skin's menu-cube colour,
 * and both event handlers are removed when a scene transition starts.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenuSoundWaves : MonoBehaviour
{
	[Header("Dependencies")]
	[SerializeField] NowPlaying nowPlaying = null;
	[Header("Variables")]
	[SerializeField] float intensity = 0;
	[Range(0, 1)]
	[SerializeField] float upcay = 0;
	[Range(0, 1)]
	[SerializeField] float decay = 0;
	[SerializeField] float brilloAltura = 0;
	[SerializeField] float normalizationTarget = 0;
	[SerializeField] float normalizationStrength = 0;
	[SerializeField] float normalizationMultiplier = 0;
	[SerializeField] float antiVibrationSavagePatented2009 = 0;
	[SerializeField] float brilloColorTransitDuration = 0;
	[ColorUsage(true, true)]
	[SerializeField] Color brilloColor = new Color(0, 0, 0, 0);
	[Header("Lists")]
	[SerializeField] List<Transform> cubes = null;

	int cubeCount = 8;
	float cubesInitScale = 1;
	float[] reductedSamples = new float[8];
	float[] finalHeights = new float[8];
	Coroutine changeBrilloColor;

	void Start()
	{
		SkinScript.OnSkinChange += OnSkinChange;
		TransitionManager.OnTransitionStart += UnsuscribeOnSkinChange;
	}

	void OnSkinChange(Skin skin)
	{
		ChangeBrilloColor(skin);
	}

	/// <summary>
	/// Removes itself as well, so both static subscriptions end together at the transition.
	/// </summary>
	void UnsuscribeOnSkinChange()
	{
		SkinScript.OnSkinChange -= OnSkinChange;
		TransitionManager.OnTransitionStart -= UnsuscribeOnSkinChange;
	}

	void ChangeBrilloColor(Skin skin)
	{
		// Stopping a running blend lets the new one start from the colour reached so far, instead
		// of two coroutines writing brilloColor at once.
		if(changeBrilloColor != null)
		{
			StopCoroutine(changeBrilloColor);
		}
		changeBrilloColor = StartCoroutine(ChangeBrilloColorCorou(skin));
	}

	System.Collections.IEnumerator ChangeBrilloColorCorou(Skin skin)
	{
		float counter = 0;
		Color currentColor = new Color(brilloColor.r, brilloColor.g, brilloColor.b, brilloColor.a);
		Color newColor = skin.cubesMainMenu;
		while(counter < brilloColorTransitDuration)
		{
			brilloColor = Color.LerpUnclamped(currentColor, newColor, (counter / brilloColorTransitDuration));
			
			counter += Time.deltaTime;
			yield return null;
		}
		brilloColor = newColor;
	}

	void Update()
	{
        UpdateFrequencies();
        UpdateFinalHeights();
        UpdateCubes();
	}

	void UpdateFrequencies()
	{
		int sampleIndex = 0;
		// Band i averages 2^(i+1) consecutive samples: band 0 uses indexes 0–1, band 1 uses 2–5,
		// and so on up to band 7 using 254–509. That reads 510 of the 512 samples, with low
		// frequencies in narrow bands and high ones in wide bands.
		for(int i = 0; i < cubeCount; i++)
		{
		    float sum = 0;
		    float totalAveraged = Mathf.Pow(2, i) * 2;
		    for (int j = 0; j < totalAveraged; j++)
		    {
		        sum += nowPlaying.samples[sampleIndex];
		        sampleIndex++;
		    }
		    reductedSamples[i] = sum / totalAveraged;
		}
	}

	void UpdateFinalHeights()
	{
		for(int i = 0; i < cubeCount; i++)
		{
			// The target height is s / (strength·s + 1 − target) times the multiplier, which
			// flattens loud bands toward multiplier / strength. For example, strength 10, target 0
			// and s 0.1 give factor 0.5 and a height of 0.05 × multiplier.
			float factor = 1 / ((normalizationStrength * reductedSamples[i]) - (normalizationTarget - 1));

			float targetHeight = (reductedSamples[i] * factor) * normalizationMultiplier;
			float diff = targetHeight - finalHeights[i];
			
			// Changes within ±antiVibrationSavagePatented2009 of the current height are ignored.
			// Otherwise the height moves a fraction of the gap each frame, by upcay when rising
			// and by decay when falling.
			if(targetHeight > finalHeights[i] + antiVibrationSavagePatented2009 || targetHeight < finalHeights[i] - antiVibrationSavagePatented2009)
			{
				if(targetHeight > finalHeights[i])
				{
					finalHeights[i] += diff * upcay;
				}
				else
				{
					finalHeights[i] += diff * decay;
				}
			}
		}
	}

	void UpdateCubes()
	{
		for(int i = 0; i < cubeCount; i++)
		{
			float currentHeight = finalHeights[i] * intensity;
			// Bands are written in reverse, with band 0 going to cubes[7], so the list must hold
			// at least eight cubes.
			cubes[7 - i].transform.localScale = new Vector3(cubesInitScale, currentHeight, cubesInitScale);

			Renderer rend = cubes[7 - i].GetComponentInChildren<Renderer>();
			// Glow scales with height over brilloAltura plus 0.3, so a flat cube still shows 30%
			// of brilloColor.
			Color newColor = brilloColor * ((cubes[7 - i].localScale.y / brilloAltura) + 0.3f);
			rend.material.SetColor("_EmissionColor", newColor);
		}
	}
}
