using UnityEngine;

/// <summary>
/// Tells which device the player is using: a controller once a controller-only input is used,
/// mouse and keyboard once a key or mouse button is pressed. OnControllerChanged fires on each
/// change.
/// </summary>
public class InputControl : MonoBehaviour
{
    public delegate void ControllerChanged(eInputState state);
    public static ControllerChanged OnControllerChanged;

    public static InputControl Instance { get; private set; }

    private eInputState inputState = eInputState.Mouse;

    void Awake()
    {
        if (Instance == null)
        {
            DontDestroyOnLoad(transform);
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        eInputState newState = inputState;

        if (Input.GetButtonDown("Bumper_L") || Input.GetButtonDown("Bumper_R") || Input.GetAxis("Triggers") != 0)
        {
            newState = eInputState.Controller;
        }
        else if (Input.anyKeyDown)
        {
            newState = eInputState.Mouse;
        }

        if (newState != inputState)
        {
            inputState = newState;
            if (OnControllerChanged != null)
            {
                OnControllerChanged(inputState);
            }
        }
    }

    public eInputState GetInputState()
    {
        return inputState;
    }
}
