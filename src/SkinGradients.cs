/// <summary>
/// Named after Skin's two Gradient fields, projectileTrail and specialTrail.
/// </summary>
public enum SkinGradients { projectileTrail, specialTrail }
