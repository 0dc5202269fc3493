/*
 * Applies a Skin to one model by copying its materials, colours and gradients onto the renderers,
 * particles, UI images, texts and trails listed in the Inspector. Each list entry pairs a target
 * with a slot enum. SetSkin stores the skin, then the Search methods map each slot to the matching
 * field of that skin. Slots the search doesn't handle fall back to a default field of the skin.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class Skineable : MonoBehaviour
{
    //Skines - Switching Colors - Taking the Appropiate Color


    public Skin currentSkin;

    /// <summary>
    /// Each pair struct is serializable so the Inspector can list targets and pick which skin slot
    /// feeds each one.
    /// </summary>
    [System.Serializable]
    public struct RendAndMat
    {
        public  Renderer rend;
        public    SkinMats mat; 
    }

    [System.Serializable]
    public struct ParticleAndMat
    {
        public ParticleSystemRenderer part;
        public SkinMats mat;
    }

    [System.Serializable]
    public struct ImgAndColor
    {
        public Image img;
        public   SkinMats color; 
    }

    [System.Serializable]
    public struct TextAndColor
    {
        public Text      text;
        public SkinMats color;
    }
    
    [System.Serializable]
    public struct TrailAndGradient
    {
        public TrailRenderer trail;
        public   SkinGradients gradient;
    }

    /// <summary>
    /// The lists are filled in the Inspector; an empty list simply skips that kind of target.
    /// </summary>
    [SerializeField] private List<RendAndMat>          Rend_MatList  = new List<RendAndMat>();
    [SerializeField] private List<ParticleAndMat>      Particle_MatList = new List<ParticleAndMat>();
    [SerializeField] private List<ImgAndColor>             Img_ColorList = new List<ImgAndColor>();
    [SerializeField] private List<TextAndColor>            Text_ColorList = new List<TextAndColor>();
    [SerializeField] private List<TrailAndGradient> Trail_Gradient = new List<TrailAndGradient>();

    public void SetSkin(Skin skin)
    {
        if (skin != null)
        {
            // Stored before the loops because the Search methods read currentSkin instead of
            // taking the skin as a parameter.
            currentSkin = skin;
            if (Rend_MatList.Count > 0) { foreach (RendAndMat ram in Rend_MatList) { ram.rend.material = SearchMat(ram.mat); } }

            if (Particle_MatList.Count > 0) { foreach (ParticleAndMat pam in Particle_MatList) { pam.part.material = SearchMat(pam.mat); } }

            // Images take the colour of the slot's material, not a material, so they go through
            // SearchMat and read its color.
            if (Img_ColorList.Count > 0) { foreach (ImgAndColor iac in Img_ColorList) { iac.img.color = SearchMat(iac.color).color; } }
            if (Text_ColorList.Count > 0) { foreach (TextAndColor tac in Text_ColorList) { tac.text.color = SearchColor(tac.color ); } }
            if (Trail_Gradient.Count > 0) { foreach (TrailAndGradient tg in Trail_Gradient) { tg.trail.colorGradient = SearchGradient(tg.gradient); } }
        }
        else
        {
            // A null skin changes nothing; the previous skin and all targets stay as they were.
            Debug.LogWarning( name +" tried to place null skin");
        }
        
    }

    /// <summary>
    /// Maps a slot enum to the matching material field of currentSkin. Slots with no case, such as
    /// the text colour slots, get main1Mat.
    /// </summary>
    private Material SearchMat(SkinMats matEnum)
    {
        Material mat;
        switch (matEnum)
        {
            
            case SkinMats.main1Mat: mat = currentSkin.main1Mat;
                break;
            case SkinMats.main2Mat: mat = currentSkin.main2Mat;
                break;
            case SkinMats.main3Mat: mat = currentSkin.main3Mat;
                break;
            case SkinMats.main4Mat: mat = currentSkin.main4Mat;
                break;
            case SkinMats.high1Mat: mat = currentSkin.high1Mat;
                break;
            case SkinMats.high2Mat: mat = currentSkin.high2Mat;
                break;
            case SkinMats.sub1Mat: mat = currentSkin.sub1Mat;
                break;
            case SkinMats.sub2Mat: mat = currentSkin.sub2Mat;
                break;
            case SkinMats.glass1Mat: mat = currentSkin.glass1Mat;
                break;
            case SkinMats.glass2Mat: mat = currentSkin.glass2Mat;
                break;
            case SkinMats.shield1Mat: mat = currentSkin.shield1Mat;
                break;
            case SkinMats.shield2Mat: mat = currentSkin.shield2Mat;
                break;
            case SkinMats.energy1Mat: mat = currentSkin.energy1Mat;
                break;
            case SkinMats.energy2Mat: mat = currentSkin.energy2Mat;
                break;
            case SkinMats.energy3Mat: mat = currentSkin.energy3Mat;
                break;
            case SkinMats.energy4Mat: mat = currentSkin.energy4Mat;
                break;
            case SkinMats.pedestalMat: mat = currentSkin.pedestalMat;
                break;
            case SkinMats.musicVFXGameScene: mat = currentSkin.musicVFXGameScene;
                break;
            case SkinMats.uiMat1: mat = currentSkin.uiMat1;
                break;
            case SkinMats.uiMat2: mat = currentSkin.uiMat2;
                break;
            case SkinMats.uiMat3: mat = currentSkin.uiMat3;
                break;
            default:mat = currentSkin.main1Mat;
                break;
            
        }
        // A slot the skin leaves empty also falls back to main1Mat, with a warning naming the
        // missing slot.
        if (mat == null)
        {
            Debug.LogWarning("Material: " + matEnum + " not found.");
            return currentSkin.main1Mat;
        }
        return mat;
    }

    
    /// <summary>
    /// Reads the color of one of four text slots; any other SkinMats value gives text1Color's
    /// colour.
    /// </summary>
    private Color SearchColor(SkinMats matEnum)
    {
        switch (matEnum)
        {
            case SkinMats.text1Color: return currentSkin.text1Color.color;
            case SkinMats.text2Color: return currentSkin.text2Color.color;
            case SkinMats.text3Color: return currentSkin.text3Color.color;
            case SkinMats.text4Color: return currentSkin.text4Color.color;
            default:return currentSkin.text1Color.color;
            
        }
    }

    /// <summary>
    /// Only two trail gradients exist; any other value gives projectileTrail.
    /// </summary>
    private Gradient SearchGradient(SkinGradients gradientEnum)
    {
        switch (gradientEnum)
        {
            case SkinGradients.projectileTrail: return currentSkin.projectileTrail;
            case SkinGradients.specialTrail: return currentSkin.specialTrail;
            default: return currentSkin.projectileTrail;
            
        }
    }
}
