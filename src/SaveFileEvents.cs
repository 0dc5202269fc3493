/// <summary>
/// Another argument-free void callback type, shaped like CleanEvents and LocalizationEvents.
/// </summary>
public delegate void SaveFileEvents();
