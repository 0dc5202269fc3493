/// <summary>
/// Each value indexes NotificationManager's sprites array, so both orders must match.
/// </summary>
public enum NotifSprites { _cross, _tick, _quaver, _discord, _bookInterrogation }
