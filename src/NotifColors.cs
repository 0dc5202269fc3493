/// <summary>
/// Each value indexes NotificationManager's colors array, so both orders must match.
/// </summary>
public enum NotifColors { _red, _green, _orange, _purple }
