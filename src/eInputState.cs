/// <summary>
/// Names the two input modes: mouse, or game controller.
/// </summary>
public enum eInputState { Mouse, Controller }
