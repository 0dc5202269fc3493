/// <summary>
/// Four skins; Classic is zero, the default for Skin.skinName.
/// </summary>
public enum SkinName { Classic, Crimson, Emerald, Golden }
