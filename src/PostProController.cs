/*
 * Writes the inspector-set bloom, vignette and chromatic aberration values into the attached
 * PostProcessVolume's profile every frame, so animating these serialized fields animates the
 * effects. Start fetches the three settings layers once. StopPostProAnim ends the per-frame
 * writes, and the profile keeps whatever values were last written.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class PostProController : MonoBehaviour
{
    public bool animate;

    [Header("Bloom")]
    [Range(0f, 30f)] [SerializeField] float _bloomIntensity;
    [Range(0f, 1f)] [SerializeField] float _bloomSoftKnee;
    [Range(0f, 10f)] [SerializeField] float _bloomDiffusion;

    [Header("Vignette")]
    [Range(0f, 1f)] [SerializeField] float _vignetteIntensity;

    [Header("Aberration")]
    [Range(0f, 1f)] [SerializeField] float _aberrationIntensity;

    PostProcessVolume postProVol;
    Bloom bloomLayer;
    AmbientOcclusion occlusionLayer;
    Vignette vignetteLayer;
    ChromaticAberration aberrationLayer;

    // ---------------------------------------------------------------------------

    void Start()
    {
        postProVol = GetComponent<PostProcessVolume>();
        // Needs a PostProcessVolume on this object whose profile holds all three layers, because
        // Update writes to each one.
        postProVol.profile.TryGetSettings(out bloomLayer);
        postProVol.profile.TryGetSettings(out vignetteLayer);
        postProVol.profile.TryGetSettings(out aberrationLayer);
    }

    void Update()
    {
        bloomLayer.intensity.value = _bloomIntensity;
        bloomLayer.softKnee.value = _bloomSoftKnee;
        bloomLayer.diffusion.value = _bloomDiffusion;

        vignetteLayer.intensity.value = _vignetteIntensity;

        aberrationLayer.intensity.value = _aberrationIntensity;
    }

    public void StopPostProAnim()
    {
        // Removes only this component, not its GameObject.
        Destroy(this);
    }
}
