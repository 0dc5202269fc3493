/// <summary>
/// Four difficulty levels; _default is zero, so it is any unset field's value.
/// </summary>
public enum LevelDifficulty { _default, _easy, _medium, _hard }
