/// <summary>
/// Callback type with no arguments and no result, shaped like CleanEvents.
/// </summary>
public delegate void LocalizationEvents();
