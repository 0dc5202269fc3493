/*
 * Turns the music spectrum into mirrored waveform lines on the left and right. Start sizes the
 * buffers, scales the anchors by the camera aspect and sets each point's x. Every Update reads 512
 * spectrum values, groups them into pointCount buckets of growing width and smooths each bucket
 * toward a normalized height. It then writes those heights as y positions. Lines take the player
 * skin's material on each OnShipSpawned until the first transition end, which drops both
 * subscriptions.
 */
using UnityEngine;

public class MusicVFX : MonoBehaviour
{
    [Header("Dependencies"), SerializeField]
    PlayerController playerController;
    [SerializeField]
    AudioSource musicSource;

    [SerializeField]
    LineRenderer lrLeftUp;
    [SerializeField]
    LineRenderer lrLeftDown;
    [SerializeField]
    LineRenderer lrLeftCenter;
    [SerializeField]
    LineRenderer lrLeftCenter2;
    [SerializeField]
    LineRenderer lrRightUp;
    [SerializeField]
    LineRenderer lrRightDown;
    [SerializeField]
    LineRenderer lrRightCenter;
    [SerializeField]
    LineRenderer lrRightCenter2;

    [Header("Variables"), SerializeField]
    float centralAnchor;
    [SerializeField]
    float leftAnchor;
    [SerializeField]
    float rightAnchor;
    [SerializeField]
    float height;

    /// <summary>
    /// Up and down lines need at least pointCount positions, and the centre lines need 2 ×
    /// pointCount.
    /// </summary>
    [SerializeField]
    int pointCount;

    [Range(0.01f, 0.99f), SerializeField]
    float normalizationTarget;
    [Range(0.01f, 10f), SerializeField]
    float normalizationStrength;
    [Range(1, 10f), SerializeField]
    float normalizationMultiplier;

    /// <summary>
    /// Fraction of the remaining gap closed per frame while a bar rises (upcay) or falls (decay); 1
    /// snaps, 0 freezes.
    /// </summary>
    [Range(0f, 1f), SerializeField]
    float upcay;
    [Range(0f, 1f), SerializeField]
    float decay;

    /// <summary>
    /// 512 is a power of two in the 64–8192 range that AudioSource.GetSpectrumData accepts.
    /// </summary>
    float[] samples = new float[512];
    float[] reductedSamples;
    float[] finalHeights;

    float magicConstant;
    float magicConstantMultiplier;


    private void Awake()
    {
        playerController.OnShipSpawned += SetLinesColor;

        TransitionManager.OnTransitionEnd += UnsuscribeSetLinesColor;
    }
    void Start()
    {
        reductedSamples = new float[pointCount];
        finalHeights = new float[pointCount];

        // pointCount-th root of 512; for pointCount 9 this is 2, since 2^9 = 512.
        magicConstant = Mathf.Pow(512f, 1f / pointCount);
        magicConstantMultiplier = 0.95148f;

        float AR = Camera.main.aspect;

        // The anchors are scaled in place once, so wider screens spread the lines further out.
        leftAnchor *= AR;
        rightAnchor *= AR;
        centralAnchor *= AR;

        // Left x steps from leftAnchor toward -centralAnchor: with leftAnchor −10, centralAnchor 2
        // and pointCount 4, the step is 2, giving −8, −6, −4 and −2. Right x starts at
        // centralAnchor and stops one step short of rightAnchor.
        for (int i = 0; i < pointCount; i++)
        {
            // left
            float positionX = (-leftAnchor - centralAnchor) / pointCount * (i + 1) + leftAnchor;

            lrLeftUp.SetPosition(i, new Vector3(positionX, 0, 1));
            lrLeftDown.SetPosition(i, new Vector3(positionX, 0, 1));

            // right
            positionX = (rightAnchor - centralAnchor) / pointCount * i + centralAnchor;

            lrRightUp.SetPosition(i, new Vector3(positionX, 0, 1));
            lrRightDown.SetPosition(i, new Vector3(positionX, 0, 1));
        }
    }
    void SetLinesColor()
    {
        Skin skin = null;
        if (PlayerController.playerSkin != null)
        {
            skin = PlayerController.playerSkin;

            lrLeftUp.material = skin.musicVFXGameScene;
            lrLeftDown.material = skin.musicVFXGameScene;
            lrLeftCenter.material = skin.musicVFXGameScene;
            lrLeftCenter2.material = skin.musicVFXGameScene;
            lrRightUp.material = skin.musicVFXGameScene;
            lrRightDown.material = skin.musicVFXGameScene;
            lrRightCenter.material = skin.musicVFXGameScene;
            lrRightCenter2.material = skin.musicVFXGameScene;
        }
        else
        {
            Debug.LogWarning("MusicVFX couldn't find PlayerController skin");
        }
    }
    void UnsuscribeSetLinesColor()
    {
        playerController.OnShipSpawned -= SetLinesColor;
        
        TransitionManager.OnTransitionEnd -= UnsuscribeSetLinesColor;
    }

    private void Update()
    {
        UpdateFrequencies();
        UpdateFinalHeights();
        UpdateLineRenderers();
    }

    void UpdateFrequencies()
    {
        musicSource.GetSpectrumData(samples, 0, FFTWindow.Hamming);

        // Buckets consume consecutive samples. Bucket i takes floor((magicConstant ×
        // magicConstantMultiplier)^i) of them, so bucket 0 averages one low-frequency value and
        // later buckets average ever wider, higher bands.
        int count = 0;
        for (int i = 0; i < reductedSamples.Length; i++)
        {
            float sum = 0f;
            float sampleCount = Mathf.Floor(Mathf.Pow(magicConstant * magicConstantMultiplier, i));
            for (int j = 0; j < sampleCount; j++)
            {
                if (count < samples.Length)
                {
                    sum += samples[count];
                    count++;
                }
                else
                {
                    break;
                }
            }

            reductedSamples[i] = sum / sampleCount;
        }
    }

    void UpdateFinalHeights()
    {
        for (int i = 0; i < pointCount; i++)
        {
            // This reduces to target = M·x / (s·x + 1 − t), which rises steeply for small
            // amplitudes and levels off toward M / s. With s = 1, t = 0.5, M = 2 and x = 0.5, the
            // target is 1.
            float normalizationCoefficient = 1f / (normalizationStrength * reductedSamples[i] - (normalizationTarget - 1f));

            float targetHeight = reductedSamples[i] * normalizationCoefficient * normalizationMultiplier;
            float deltaHeight = targetHeight - finalHeights[i];

            // With upcay 0.5, a bar at 0 heading for 1 moves to 0.5 and then 0.75.
            if (targetHeight >= finalHeights[i])
            {
                finalHeights[i] = finalHeights[i] + deltaHeight * upcay;
            }
            else
            {
                finalHeights[i] = finalHeights[i] + deltaHeight * decay;
            }
        }
    }

    void UpdateLineRenderers()
    {
        for (int i = 0; i < finalHeights.Length; i++)
        {
            // The up and down lines mirror each height around the baseline height, reusing the x
            // that Start set.
            Vector3 finalPos = lrLeftUp.GetPosition(i);
            lrLeftUp.SetPosition(i, new Vector3(finalPos.x, finalHeights[i] + height, 1));
            lrLeftDown.SetPosition(i, new Vector3(finalPos.x, -finalHeights[i] + height, 1));

            // Each centre line zigzags between a bucket's down and up points, two positions per
            // bucket, drawing vertical strokes.
            lrLeftCenter.SetPosition(i * 2, new Vector3(finalPos.x, -finalHeights[i] + height, 1));
            lrLeftCenter.SetPosition(i * 2 + 1, new Vector3(finalPos.x, finalHeights[i] + height, 1));

            // This line visits the same two points in the opposite order.
            lrLeftCenter2.SetPosition(i * 2, new Vector3(finalPos.x, finalHeights[i] + height, 1));
            lrLeftCenter2.SetPosition(i * 2 + 1, new Vector3(finalPos.x, -finalHeights[i] + height, 1));
        }

        // The right side is mirrored: bucket i is drawn at index pointCount-1-i so the high end
        // meets the centre on both sides.
        for (int i = finalHeights.Length - 1; i >= 0; i--)
        {
            Vector3 finalPos = lrRightUp.GetPosition(finalHeights.Length - (i + 1));
            int index = finalHeights.Length - (i + 1);
            lrRightUp.SetPosition(index, new Vector3(finalPos.x, finalHeights[i] + height, 1));
            lrRightDown.SetPosition(index, new Vector3(finalPos.x, -finalHeights[i] + height, 1));

            lrRightCenter.SetPosition(index * 2, new Vector3(finalPos.x, finalHeights[i] + height, 1));
            lrRightCenter.SetPosition(index * 2 + 1, new Vector3(finalPos.x, -finalHeights[i] + height, 1));

            lrRightCenter2.SetPosition(index * 2, new Vector3(finalPos.x, -finalHeights[i] + height, 1));
            lrRightCenter2.SetPosition(index * 2 + 1, new Vector3(finalPos.x, finalHeights[i] + height, 1));
        }
    }
}
