/*
 * Flips a UI image between two colours and sends an animator alternating "Shrink" and "Expand"
 * triggers, taking both colours from the active skin. Start subscribes SetSkin to the static
 * skin-change event and UnsuscribeDelegates to transition start. UnsuscribeDelegates detaches both
 * handlers, so once a transition begins the static events hold no reference to this component.
 * SetSkin looks up both colours through SearchColor and then calls Bounce, so every skin change
 * also flips the bounce state once.
 */
using UnityEngine;
using UnityEngine.UI;

public class BounceLine : MonoBehaviour
{
    /// <summary>
    /// Chooses the next branch of Bounce: true applies color1 with "Shrink" and sets it to false,
    /// and false applies color2 with "Expand" and sets it to true.
    /// </summary>
    [SerializeField] bool lmao;
    [SerializeField] Animator anim;
    [SerializeField] Image linea;
    [SerializeField] Color color1;
    [SerializeField] Color color2;

    [Header("Skin")]
    [SerializeField] private SkinMats color1Substitute;
    [SerializeField] private SkinMats color2Substitute;
    // Use this for initialization
    void Start()
    {
        SkinScript.OnSkinChange += SetSkin;
        TransitionManager.OnTransitionStart += UnsuscribeDelegates;
    }

    public void UnsuscribeDelegates()
    {
        SkinScript.OnSkinChange -= SetSkin;
        TransitionManager.OnTransitionStart -= UnsuscribeDelegates;
    }

    public void SetSkin(Skin skin)
    {
        color1 = SearchColor(skin, color1Substitute);
        color2 = SearchColor(skin, color2Substitute);

        Bounce();
    }

    public void Bounce()
    {
        if (lmao)
        {
            linea.color = color1;
            anim.SetTrigger("Shrink");
            lmao = false;
        }
        else
        {
            linea.color = color2;
            anim.SetTrigger("Expand");
            lmao = true;
        }
    }
    /// <summary>
    /// Returns the colour of the skin material the enum value names, for example high2Mat gives
    /// skin.high2Mat.color.
    /// </summary>
    Color SearchColor(Skin skin, SkinMats matEnum)
    {
        switch (matEnum)
        {
            case SkinMats.main1Mat: return skin.main1Mat.color;
            case SkinMats.main2Mat: return skin.main2Mat.color;
            case SkinMats.main3Mat: return skin.main3Mat.color;
            case SkinMats.main4Mat: return skin.main4Mat.color;
            case SkinMats.high1Mat: return skin.high1Mat.color;
            case SkinMats.high2Mat: return skin.high2Mat.color;
            case SkinMats.sub1Mat: return skin.sub1Mat.color;
            case SkinMats.sub2Mat: return skin.sub2Mat.color;

            case SkinMats.glass1Mat: return skin.glass1Mat.color;
            case SkinMats.glass2Mat: return skin.glass2Mat.color;

            case SkinMats.shield1Mat: return skin.shield1Mat.color;
            case SkinMats.shield2Mat: return skin.shield2Mat.color;

            case SkinMats.energy1Mat: return skin.energy1Mat.color;
            case SkinMats.energy2Mat: return skin.energy2Mat.color;
            case SkinMats.energy3Mat: return skin.energy3Mat.color;
            case SkinMats.energy4Mat: return skin.energy4Mat.color;

            case SkinMats.pedestalMat: return skin.pedestalMat.color;

            case SkinMats.musicVFXGameScene: return skin.musicVFXGameScene.color;

            case SkinMats.uiMat1: return skin.uiMat1.color;
            case SkinMats.uiMat2: return skin.uiMat2.color;
            case SkinMats.uiMat3: return skin.uiMat3.color;

            case SkinMats.text1Color: return skin.text1Color.color;
            case SkinMats.text2Color: return skin.text2Color.color;
            case SkinMats.text3Color: return skin.text3Color.color;
            case SkinMats.text4Color: return skin.text4Color.color;

            // Any enum value without its own case falls back to the first text colour.
            default: return skin.text1Color.color;
        }
    }
}
