/*
 * Moves the player's spawned ship among nine grid points chosen from stick, keyboard axes or
 * numpad keys, and eases the ship body, the follow camera and the HUD camera toward the chosen
 * point. Update reads input into newInputPos and the travelling flag. FixedUpdate moves the
 * transform toward grid[newInputPos] and ramps speedBuffer back up to 1 after each change of
 * target. Start spawns the ship for the current level's ship index and sets its speed and skin,
 * but input stays off until InputEnable runs. PlayerDied stops the metronome, slows time and fades
 * its audio, then restores the time scale once the score manager's game-over panel is up.
 */
using System.Collections;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance: SpawnShip clears it and PlayerDiedCorou sets it, and while it is
    /// set both input reading and movement stop.
    /// </summary>
    public static bool playerIsDead;

    [Header("Dependencies")]
    public Skineable publicSkineable;
    public GameSceneSFX sfx;
    [SerializeField] GameObject metronome;
    [SerializeField] GameManager gameManager;
    [SerializeField] ScoreManager scoreManager;
    [SerializeField] Transform playerBody;
    [SerializeField] Transform playerCamera;
    [SerializeField] Transform HUDCamera;
    
    [Header("Variables")]
    [SerializeField] int demoShip;
    [Header("Ship Movement")]
    [SerializeField] float shipSpeed = 20f;
    [SerializeField] float UFOSpeed = 40f;
    [SerializeField] float rocketSpeed = 20f;
    /// <summary>
    /// Distance at or below which Movement snaps onto the grid point and ends the trip.
    /// </summary>
    [SerializeField] float snapToLane;
    /// <summary>
    /// Per-second climb of speedBuffer. Starting from 0.2, it takes 0.8 / speedBufferMultiplier
    /// seconds to reach 1.
    /// </summary>
    [SerializeField] float speedBufferMultiplier;
    /// <summary>
    /// Set in SpawnShip from the type of ship component that was spawned.
    /// </summary>
    float movementSpeed;

    [Header("Ship Rotation")]
    [SerializeField] float shipTiltForce;
    [SerializeField] float shipTiltLookDistance;
    [SerializeField] float shipTiltLookAcceleration;

    [Header("Ship Camera Movement")]
    [SerializeField] float shipCameraSpeed;

    [Header("Ship Camera Rotation")]
    [SerializeField] float shipCameraTiltAcceleration;
    [SerializeField] float shipCameraTiltForce;

    [Header("HUD Camera Rotation")]
    [SerializeField] float HUDCameraTiltAcceleration;
    [SerializeField] float HUDCameraTiltForce;

    [Header("Lists")]
    [SerializeField] Transform[] ships;
    /// <summary>
    /// Nine points indexed 0-8: bottom row 0-2, middle row 3-5 with 4 as the centre, top row 6-8,
    /// each running left to right to match numpad keys 1-9.
    /// </summary>
    [SerializeField] Transform[] grid;

    [HideInInspector] public PlayerShip playerShip;
    [HideInInspector] public Skineable playerSkineable;
    [HideInInspector] public static Skin playerSkin;
    [HideInInspector] public int newInputPos;
    int lastInputPos;
    int currentPos;
    public VoidEvent OnShipSpawned;

    /// <summary>
    /// Scales movement and tilt rates between 0.2 and 1, so each new move starts slowly and speeds
    /// up.
    /// </summary>
    float speedBuffer;
    /// <summary>
    /// Fixed offset that PlayerCameraUpdate keeps between the camera and this transform.
    /// </summary>
    Vector3 camPosInitOffset;

    bool inputEnabled;
    bool travelling;

    bool inputUp;
    bool inputDown;
    bool inputLeft;
    bool inputRight;

    /// <summary>
    /// Chooses which branch of InputUpdate sets the target: a numpad key press turns it on, and any
    /// axis past the deadzone turns it off.
    /// </summary>
    bool numpadControl;

    float slowTimeLength;

    ///////////////////////////////////////////////////////////////////////////////////////////

    void Start()
    {
        newInputPos = 4;
        inputEnabled = false;

        // Captured while the player still sits at its start position, before the ship is spawned.
        camPosInitOffset = playerCamera.position - transform.position;

        SpawnShip();
    }

    void FixedUpdate()
    {
        if (!playerIsDead && !PauseMenuManager.pause)
            Movement();

        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the ramp follows scaled
        // physics time.
        if (speedBuffer < 1)
            speedBuffer += Time.deltaTime * speedBufferMultiplier;
        else
            speedBuffer = 1;
    }

    void Update()
    {
        if (!playerIsDead && !PauseMenuManager.pause)
            InputUpdate();
    }

    void InputUpdate()
    {
        // A 0.15 deadzone in either direction on any of the four axes counts as axis use.
        if (Input.GetAxis("Vertical") >= 0.15f || Input.GetAxis("VerticalKeyboard") >= 0.15f ||
            Input.GetAxis("Vertical") <= -0.15f || Input.GetAxis("VerticalKeyboard") <= -0.15f ||
            Input.GetAxis("Horizontal") >= 0.15f || Input.GetAxis("HorizontalKeyboard") >= 0.15f ||
            Input.GetAxis("Horizontal") <= -0.15f || Input.GetAxis("HorizontalKeyboard") <= -0.15f)
        {
            numpadControl = false;
        }

        if (Input.GetKeyDown(KeyCode.Keypad1) || Input.GetKeyDown(KeyCode.Keypad2) ||
            Input.GetKeyDown(KeyCode.Keypad3) || Input.GetKeyDown(KeyCode.Keypad4) ||
            Input.GetKeyDown(KeyCode.Keypad5) || Input.GetKeyDown(KeyCode.Keypad6) ||
            Input.GetKeyDown(KeyCode.Keypad7) || Input.GetKeyDown(KeyCode.Keypad8) ||
            Input.GetKeyDown(KeyCode.Keypad9))
        {
            numpadControl = true;
        }

        if (inputEnabled)
        {
            // In axis mode the target holds only while input is held, and releasing everything
            // returns it to 4. In numpad mode it changes only on a key press, so it persists.
            if (!numpadControl)
            {
                // UP / DOWN
                if (Input.GetAxis("Vertical") >= 0.15f || Input.GetAxis("VerticalKeyboard") >= 0.15f)
                    inputUp = true;
                else
                    inputUp = false;

                if (Input.GetAxis("Vertical") <= -0.15f || Input.GetAxis("VerticalKeyboard") <= -0.15f)
                    inputDown = true;
                else
                    inputDown = false;

                // LEFT / RIGHT
                if (Input.GetAxis("Horizontal") >= 0.15f || Input.GetAxis("HorizontalKeyboard") >= 0.15f)
                    inputRight = true;
                else
                    inputRight = false;

                if (Input.GetAxis("Horizontal") <= -0.15f || Input.GetAxis("HorizontalKeyboard") <= -0.15f)
                    inputLeft = true;
                else
                    inputLeft = false;

                // Opposite directions held together cancel out, leaving only the other axis.
                if (inputUp && inputDown)
                {
                    inputUp = false;
                    inputDown = false;
                }

                if (inputRight && inputLeft)
                {
                    inputRight = false;
                    inputLeft = false;
                }


                // Diagonals are checked first. For example, up plus left gives 6, the same cell as
                // Keypad7 below.
                if (inputUp && inputLeft)
                    newInputPos = 6;
                else if (inputUp && inputRight)
                    newInputPos = 8;
                else if (inputDown && inputLeft)
                    newInputPos = 0;
                else if (inputDown && inputRight)
                    newInputPos = 2;
                else if (inputUp)
                    newInputPos = 7;
                else if (inputDown)
                    newInputPos = 1;
                else if (inputRight)
                    newInputPos = 5;
                else if (inputLeft)
                    newInputPos = 3;
                else
                    newInputPos = 4;
            }
            else
            {
                // If no numpad key went down this frame, newInputPos keeps its previous value.
                if (Input.GetKeyDown(KeyCode.Keypad1)) newInputPos = 0;
                else if (Input.GetKeyDown(KeyCode.Keypad2)) newInputPos = 1;
                else if (Input.GetKeyDown(KeyCode.Keypad3)) newInputPos = 2;
                else if (Input.GetKeyDown(KeyCode.Keypad4)) newInputPos = 3;
                else if (Input.GetKeyDown(KeyCode.Keypad5)) newInputPos = 4;
                else if (Input.GetKeyDown(KeyCode.Keypad6)) newInputPos = 5;
                else if (Input.GetKeyDown(KeyCode.Keypad7)) newInputPos = 6;
                else if (Input.GetKeyDown(KeyCode.Keypad8)) newInputPos = 7;
                else if (Input.GetKeyDown(KeyCode.Keypad9)) newInputPos = 8;
            }
        }

        // travelling is cleared again in Movement once the ship snaps onto the target.
        if (!travelling && newInputPos != currentPos && inputEnabled)
            travelling = true;

        // Any change of target since the last frame drops the ramp back to 0.2.
        if (newInputPos != lastInputPos)
            speedBuffer = .2f;

        lastInputPos = newInputPos;
    }

    void Movement()
    {
        // The full offset to the target is passed on, so the step size, the body tilt and the
        // camera tilt all shrink as the ship arrives.
        Vector3 dir = grid[newInputPos].position - transform.position;

        PlayerBodyRotation(dir);
        PlayerCameraUpdate(dir);
        HUDCameraUpdate(dir);

        if (dir.magnitude <= snapToLane)
        {
            transform.position = grid[newInputPos].position;
            travelling = false;
            currentPos = newInputPos;
        }
    }

    void PlayerBodyRotation(Vector3 dir)
    {
        // Each step covers a fraction of the remaining distance. For example, speed 20, a 0.02
        // step and buffer 1 give 0.4, so 40% of the gap closes per step and the ship eases into
        // the lane.
        Vector3 dist = dir * movementSpeed * Time.deltaTime * speedBuffer;
        transform.position += dist;

        // Looking ahead along z keeps the nose forward. The up vector, leaned by dir.x /
        // shipTiltForce, banks the ship into sideways moves.
        Vector3 lookDir = new Vector3(dir.x, dir.y, dir.z + shipTiltLookDistance);
        Vector3 upDir = new Vector3(dir.x / shipTiltForce, 1, .7f);
        playerBody.rotation = Quaternion.Lerp(playerBody.rotation, Quaternion.LookRotation(lookDir, upDir), shipTiltLookAcceleration * speedBuffer);
    }

    void PlayerCameraUpdate(Vector3 dir)
    {
        // The camera's forward direction is fixed, and only its roll follows the sideways offset.
        Vector3 lookDir = new Vector3(0, 0, 70);
        Vector3 upDir = new Vector3(dir.x / shipCameraTiltForce, 1, 0);
        playerCamera.rotation = Quaternion.Lerp(playerCamera.rotation, Quaternion.LookRotation(lookDir, upDir), shipCameraTiltAcceleration * speedBuffer);

        // Position follows with its own lag from shipCameraSpeed and is not scaled by speedBuffer.
        Vector3 toTarget = (transform.position + camPosInitOffset) - playerCamera.position;
        Vector3 dist = toTarget * shipCameraSpeed * Time.deltaTime;
        playerCamera.position += dist;
    }

    void HUDCameraUpdate(Vector3 dir)
    {
        // Aims a third of the way toward the target sideways and vertically, so the HUD leans less
        // than the ship.
        Vector3 lookDir = new Vector3(dir.x / 3, dir.y / 3, dir.z / 2 + 3);
        Vector3 upDir = new Vector3(dir.x / HUDCameraTiltForce, 1, .7f);
        HUDCamera.rotation = Quaternion.Lerp(HUDCamera.rotation, Quaternion.LookRotation(lookDir, upDir), HUDCameraTiltAcceleration * speedBuffer);
    }

    void SpawnShip()
    {
        playerIsDead = false;

        // The level's ship index picks the prefab here and the skin below. The new instance
        // replaces playerBody and is parented to this transform.
        playerBody = Instantiate(ships[GameManager.actualLevel.ship], transform.position, Quaternion.identity, transform);
        playerShip = playerBody.GetComponent<PlayerShip>();
        playerSkineable = playerBody.GetComponent<Skineable>();

        // Anything that is neither PlayerShip1 nor PlayerShip2 moves at rocketSpeed.
        if (playerBody.GetComponent<PlayerShip1>() != null)
            movementSpeed = shipSpeed;
        else if (playerBody.GetComponent<PlayerShip2>() != null)
            movementSpeed = UFOSpeed;
        else
            movementSpeed = rocketSpeed;

        SetPlayerSkin(GameManager.actualLevel.ship);

        // Called by name after 0.3 seconds of scaled time.
        Invoke("DelayedOnShipSpawned", .3f);
    }

    void DelayedOnShipSpawned()
    {
        if (OnShipSpawned != null)
            OnShipSpawned.Invoke();
    }

    void SetPlayerSkin(int ship)
    {
        Skin skin = null;
        // Only indices 0-2 have a skin. Any other index leaves skin null, so nothing is applied.
        switch (ship)
        {
            case 0:
                skin = SkinScript.activeSkinShip;
                break;
            case 1:
                skin = SkinScript.activeSkinUfo;
                break;
            case 2:
                skin = SkinScript.activeSkinRocket;
                break;
            default:
                break;
        }

        if (skin != null)
        {
            playerSkin = skin;
            // The same skin goes onto both the spawned ship and publicSkineable.
            playerSkineable.SetSkin(skin);
            publicSkineable.SetSkin(skin);
        }
    }

    public void PlayerDied()
    {
        StartCoroutine(PlayerDiedCorou());
    }

    IEnumerator PlayerDiedCorou()
    {
        metronome.GetComponent<MetronomePro>().Stop();
        playerIsDead = true;
        scoreManager.GameOver(3f);

        // Runs the slowdown to completion before waiting for the panel.
        yield return SlowTime(.55f);

        // Normal time scale and a 0.02 fixed step return only once the game-over panel reports it
        // is up.
        while (!scoreManager.gameOverPanelIsUp)
            yield return null;

        Time.timeScale = 1;
        Time.fixedDeltaTime = .02f;
    }

    IEnumerator SlowTime(float duration)
    {
        float stVol = metronome.GetComponent<AudioSource>().volume;
        float stPitch = metronome.GetComponent<AudioSource>().pitch;
        float counter = 0;

        // Ends only when the metronome volume reaches 0, which happens when counter reaches 3
        // unscaled seconds. If the volume starts at 0, the loop is skipped.
        while (metronome.GetComponent<AudioSource>().volume > 0)
        {
            float newTimeScale = Time.timeScale;
            // Time scale falls by 1 / duration per real second. With 0.55 it drops from 1 to the
            // 0.02 floor in about 0.54 seconds.
            newTimeScale -= 1 / duration * Time.unscaledDeltaTime;
            newTimeScale = Mathf.Clamp(newTimeScale, .02f, 1f);
            Time.timeScale = newTimeScale;
            // Scaling the fixed step with the time scale keeps the number of physics steps per
            // real second unchanged.
            Time.fixedDeltaTime = Time.timeScale * .02f;

            // Pitch and volume fade linearly over 3 real seconds, and pitch is held within 0 to 1.
            metronome.GetComponent<AudioSource>().pitch = Mathf.Clamp(Mathf.Lerp(stPitch, 0, counter / 3), 0f, 1f);
            metronome.GetComponent<AudioSource>().volume = Mathf.Lerp(stVol, 0, counter / 3);

            counter += Time.unscaledDeltaTime;

            yield return null;
        }
    }

    public void InputEnable()
    {
        Debug.Log("Player Input Enabled");
        // Until this runs, InputUpdate ignores all movement input.
        inputEnabled = true;
    }    
}
