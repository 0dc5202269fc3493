/*
 * A ScriptableObject asset for one aircraft skin: which SkinName it is, its picture, three unlock
 * thresholds, and the materials, trail gradients and menu cube colour other code reads from it.
 */
using UnityEngine;

/// <summary>
/// One aircraft skin: its unlock requirements and the materials, colours and gradients that
/// Skineable and the menu visuals take from it.
/// </summary>
public class Skin : ScriptableObject
{
    public SkinName skinName;
    public Sprite skinImg;

    [Header("Requirements")]
    public int reqCleared;
    public int reqPerfect;
    public int reqStars;

    /// <summary>
    /// The Material fields, text colours included, carry the same names in the same order as the
    /// SkinMats values.
    /// </summary>
    [Header("Materials")]
    public Material main1Mat;
    public Material main2Mat;
    public Material main3Mat;
    public Material main4Mat;
    public Material high1Mat;
    public Material high2Mat;
    public Material sub1Mat;
    public Material sub2Mat;
    public Material glass1Mat;
    public Material glass2Mat;
    public Material shield1Mat;
    public Material shield2Mat;
    public Material energy1Mat;
    public Material energy2Mat;
    public Material energy3Mat;
    public Material energy4Mat;
    public Material pedestalMat;
    public Material musicVFXGameScene;
    public Material uiMat1;
    public Material uiMat2;
    public Material uiMat3;

    [Header("Text Colors")]
    public Material text1Color;
    public Material text2Color;
    public Material text3Color;
    public Material text4Color;

    [Header("Trails")]
    public Gradient projectileTrail;
    public Gradient specialTrail;

    [Header("Main Menu")]
    public Color cubesMainMenu;
}
