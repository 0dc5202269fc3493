using UnityEngine;

/// <summary>
/// HUD frame and the placement of its holo panels for one aspect ratio and aircraft.
/// </summary>
[System.Serializable]
public class HUDConfiguration
{
    [System.Serializable]
    public struct Placement
    {
        public Vector3 position;
        public Vector2 width_height;
        public Vector3 rotation;
    }

    public Sprite frameSprite;
    public Placement rightHolo;
    public Placement leftHolo;
    public Placement topRightHolo;
    public Placement topLeftHolo;
    public Placement DamageImg1;
}
