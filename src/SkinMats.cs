/// <summary>
/// Named after Skin's 25 Material fields, text colours included, in the order Skin declares them.
/// </summary>
public enum SkinMats
{
    main1Mat, main2Mat, main3Mat, main4Mat, high1Mat, high2Mat, sub1Mat, sub2Mat, glass1Mat, glass2Mat,
    shield1Mat, shield2Mat, energy1Mat, energy2Mat, energy3Mat, energy4Mat, pedestalMat, musicVFXGameScene,
    uiMat1, uiMat2, uiMat3, text1Color, text2Color, text3Color, text4Color
}
