/*
 * Ripples a row of vertical bars. Each WaveStarter call starts a pair of wave fronts at offset 0.
 * Every FixedUpdate the fronts move right or left by waveSpeed and are dropped beyond ±waveXLimit.
 * Each bar's height follows its distance to the nearest front and shrinks with its distance from
 * this transform.
 */
using System.Collections.Generic;
using UnityEngine;

public class InfoPanelVerticalBarras : MonoBehaviour
{
    [SerializeField] private float waveSpeed;
    [SerializeField] private float waveHeight;
    [SerializeField] private float waveSmoothness;
    [SerializeField] private float waveXPosDecay;
    [SerializeField] private float waveXLimit;
    [SerializeField] private List<RectTransform> verticalBarras = new List<RectTransform>();

    private List<float> wavesRight = new List<float>();
    private List<float> wavesLeft = new List<float>();
    private List<float> waves = new List<float>();

    public void WaveStarter()
    {
        wavesRight.Add(0);
        wavesLeft.Add(0);
    }


    private void FixedUpdate()
    {
        for (int i = 0; i < verticalBarras.Count; i++)
        {
            // Heights use the wave list from the previous step, because waves is rebuilt only
            // after the fronts move.
            float xDis = verticalBarras[i].position.x - transform.position.x;
            verticalBarras[i].sizeDelta = new Vector2(verticalBarras[i].sizeDelta.x, Height(xDis));
        }

        for (int i = 0; i < wavesRight.Count; i++)
        {
            wavesRight[i] += waveSpeed;
            // Stepping i back after RemoveAt keeps the loop on the element that moved into the
            // removed slot.
            if (wavesRight[i] > waveXLimit) wavesRight.RemoveAt(i--);
        }
        for (int i = 0; i < wavesLeft.Count; i++)
        {
            wavesLeft[i] -= waveSpeed;
            if (wavesLeft[i] < -waveXLimit) wavesLeft.RemoveAt(i--);
        }

        waves.Clear();
        waves.AddRange(wavesLeft);
        waves.AddRange(wavesRight);
    }

    float Height(float xPos)
    {
        // With no fronts this distance stays 10000, which makes ySize very low, so the bars clamp
        // toward 0.
        float waveDis = 10000;
        foreach (float wave in waves)
        {
            float dis = Mathf.Abs(wave - xPos);
            if (dis < waveDis)
                waveDis = dis;
        }

        // Example: waveHeight 100, waveSmoothness 2, waveXPosDecay 0.1, a bar at xPos 40 with the
        // nearest front at 30 gives ySize 95 and decay 4, so the height is 91, clamped to the
        // range 0 to waveHeight.
        float ySize = waveHeight - waveDis / waveSmoothness;
        float waveXPosDec = Mathf.Abs(xPos) * waveXPosDecay;

        return Mathf.Clamp(ySize - waveXPosDec, 0, waveHeight);
    }
}
