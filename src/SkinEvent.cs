/// <summary>
/// Callback type that receives a Skin and returns nothing.
/// </summary>
public delegate void SkinEvent(Skin skin);
