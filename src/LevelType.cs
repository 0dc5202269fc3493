/// <summary>
/// Kinds of level; Program marks a level imported from a file as _community.
/// </summary>
public enum LevelType { _official, _community, _levelEditor, _tutorial_control, _tutorial_enemies }
