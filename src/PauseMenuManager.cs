/*
 * Drives the in-game pause menu and its settings. Pausing can be triggered by the Start or Cancel
 * input, by the Steam overlay opening, or by a controller change, and all of these go through
 * Pause into PauseCorou. That coroutine fades the music out over 0.2 s before freezing time, and
 * on resume it restores time first and then fades the music back in. Audio, fullscreen,
 * depth-perception and ship-fire settings are read from and written to PlayerPrefs. The settings,
 * menu, exit and restart side panels each open and close through a toggle method. Static event
 * subscriptions are removed when a scene transition starts.
 */
using System.Collections;
using System.Collections.Generic;
using EventSystem = UnityEngine.EventSystems.EventSystem;
using UnityEngine;
using UnityEngine.UI;
using Steamworks;

/// <summary>
/// Pause menu. The static pause flag is read by other scripts; Time.timeScale is zero while paused,
/// so the pause and resume music fades use unscaled time.
/// </summary>
public class PauseMenuManager : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;
    [SerializeField] private EnemiesSpawner enemiesSpawner;
    [SerializeField] private IntroStuff introStuff;
    [SerializeField] private MetronomePro_Player metronome_Player;
    [SerializeField] private CaptionSystem captionSystem;
    /// <summary>
    /// Music source whose volume is always recomputed as MasterVolume × MusicVolume and then faded.
    /// </summary>
    [SerializeField] private AudioSource metronomeProPrefabAss;
    [SerializeField] private GameObject mainPanel; 
    [SerializeField] private Button resumeButton;
    
    [Header("Settings")]
    [SerializeField] private GameObject settingsSelect;
    [SerializeField] private GameObject settingsPanel;
    [SerializeField] private Button settingsButton;
    [SerializeField] private Slider masterVolumeSlider;
    [SerializeField] private Slider musicVolumeSlider;
    [SerializeField] private Slider effectsVolumeSlider;
    [SerializeField] private Toggle shipFireSound;
    [SerializeField] private Toggle fullscreenToggle;
    [SerializeField] private Toggle depthPerceptionToggle;

    [Header("Goto MainMenu Confrimation")]
    [SerializeField] private GameObject menuSelect;
    [SerializeField] private GameObject menuPanel;
    [SerializeField] private Button menuButton;
    [SerializeField] private Button menuCancelButton;

    [Header("Exit Confirmation")]
    [SerializeField] private GameObject exitSelect;
    [SerializeField] private GameObject exitPanel;
    [SerializeField] private Button exitButton;
    [SerializeField] private Button exitCancelButton;

    [Header("Restart Confirmation")]
    [SerializeField] private GameObject restartSelect;
    [SerializeField] private GameObject restartPanel;
    [SerializeField] private Button restartButton;
    [SerializeField] private Button restartCancelButton;

    [Header("Return To Level Editor")]
    [SerializeField] private GameObject returnToLevelEditorSpacer;
    [SerializeField] private GameObject returnToLevelEditorPanel;

    /// <summary>
    /// Only gates the Start and Cancel input in Update; the Steam overlay and controller-change
    /// paths pause regardless of it.
    /// </summary>
    [HideInInspector] public bool canPause;
    public static bool pause;

    /// <summary>
    /// The Steam callback handle is held in a field so the registration lives as long as this
    /// component; Unsuscribe drops it.
    /// </summary>
    protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;
    
    /// <summary>
    /// True while a fade loop in PauseCorou is running; Pause ignores every request during that
    /// time, so presses within the 0.2 s fade are dropped.
    /// </summary>
    private bool pauseFadingMusic;
    /// <summary>
    /// While the overlay is open, PauseCorou skips UpdateVolumes before fading.
    /// </summary>
    private bool steamOverlayActive;

    private void Awake()
    {
        // Subscribed in Awake so the level-load event is caught even if it fires before Start;
        // CheckLevelType removes itself after its first call.
        GameManager.OnLevelLoad += CheckLevelType;  
    }
    private void Start()
    {
        //Start Initialization
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;

            // The flag is static and outlives the scene, so it is reset here each time the scene
            // starts.
            pause = false;
            canPause = true;
            mainPanel.SetActive(false);
            DeactivateRightPanels();

            // On first run each volume defaults to 0.5, so the product of master and music volume
            // starts at 0.25.
            if (!PlayerPrefs.HasKey("MasterVolume"))
            {
                PlayerPrefs.SetFloat("MasterVolume", 0.5f);
            }

            if (!PlayerPrefs.HasKey("MusicVolume"))
            {
                PlayerPrefs.SetFloat("MusicVolume", 0.5f);
            }

            if (!PlayerPrefs.HasKey("EffectsVolume"))
            {
                PlayerPrefs.SetFloat("EffectsVolume", 0.5f);
            }

            masterVolumeSlider.value = PlayerPrefs.GetFloat("MasterVolume");
            musicVolumeSlider.value = PlayerPrefs.GetFloat("MusicVolume");
            effectsVolumeSlider.value = PlayerPrefs.GetFloat("EffectsVolume");

            MenuSFX.Instance.SetMute(true);//Mute all SFXs, they cache the initial value, and return to this value when unmute but is necessary to ignore the callback of the toggles

            // Stored as lowercase "true"/"false"; when the key is missing it is written as "true"
            // and the toggle keeps its inspector state.
            if (PlayerPrefs.HasKey("shipFireSound"))
            {
                if (PlayerPrefs.GetString("shipFireSound") == "true") shipFireSound.isOn = true;
                else shipFireSound.isOn = false;
            }
            else PlayerPrefs.SetString("shipFireSound", "true");

            // The stored value is always overwritten from the real screen mode. bool.ToString
            // gives "True" or "False", which is why this check compares against the capitalised
            // form.
            PlayerPrefs.SetString("fullscreen", Screen.fullScreen.ToString());
            if (PlayerPrefs.GetString("fullscreen") == "True") fullscreenToggle.isOn = true;
            else fullscreenToggle.isOn = false;

            if (PlayerPrefs.HasKey("depthPerception"))
            {
                if (PlayerPrefs.GetString("depthPerception") == "true") depthPerceptionToggle.isOn = true;
                else depthPerceptionToggle.isOn = false;
            }
            else PlayerPrefs.SetString("depthPerception", "true");

            MenuSFX.Instance.SetMute(false);

            // Both handlers unsubscribe when a transition starts, so the static events stop
            // calling into this component once the scene is left.
            TransitionManager.OnTransitionStart += Unsuscribe;
            TransitionManager.OnTransitionStart += UnsuscribeOnControllerChanged;
            InputControl.OnControllerChanged += OnControllerChanged;
        }
    }

    private void OnEnable()
    {
    	// The overlay callback is registered only when Steam is initialised and SteamAPI.Init
    	// succeeds.
    	if (SteamManager.Initialized && SteamAPI.Init())
        {
            Debug.Log("SteamOverlay Callback Set");
            m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
        }
    }

    void Unsuscribe()
    {
        Debug.Log("SteamOverlay Callback unSet");
        m_GameOverlayActivated = null;
        TransitionManager.OnTransitionStart -= Unsuscribe;
    }

    /// <summary>
    /// A nonzero m_bActive means the overlay opened. Closing it always resumes, whatever the pause
    /// state was before, and both cases are ignored once the game is over.
    /// </summary>
    private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
        if (!GameManager.gameIsOver)
        {
            if (pCallback.m_bActive != 0)
            {
                Debug.Log("Steam Overlay Pause");
                steamOverlayActive = true;
                Pause(true);
            }
            else
            {
                Debug.Log("Steam Overlay Resume");
                steamOverlayActive = false;
                Pause(false);     
            }
        }
        
    }
    public void UnsuscribeOnControllerChanged()
    {
        InputControl.OnControllerChanged -= OnControllerChanged;
        TransitionManager.OnTransitionStart -= UnsuscribeOnControllerChanged;
    }
    /// <summary>
    /// A controller switch always pauses with the menu shown, unless the game is over; canPause is
    /// not checked here.
    /// </summary>
    private void OnControllerChanged(eInputState state)
    {
        Debug.Log("Controller Changed to: " + state);
        if (!GameManager.gameIsOver)
        {
            Pause(true);
        }
    }

    private void Update()
    {
        if (Input.GetButtonDown("Start") && canPause)
        {
            if (!pause) Pause(true);
            else Pause(false);
        }

        // Cancel pauses only when the press is the Escape key itself, while any Cancel binding
        // resumes. For example, a gamepad button mapped to Cancel can close the menu but never
        // open it.
        if (Input.GetButtonDown("Cancel") && canPause)
        {
            if (Input.GetKeyDown(KeyCode.Escape) && !pause)
            {
                Pause(true);
            }
            else if (pause)
            {
                Pause(false);
            }
        }
    }

    /// <summary>
    /// Hides only the four side panels; the main panel and the selector markers stay as they are.
    /// </summary>
    private void DeactivateRightPanels()
    {
        settingsPanel.SetActive(false);
        menuPanel.SetActive(false);
        exitPanel.SetActive(false);
        restartPanel.SetActive(false);
    }

    private void DeactivateAllPanels()
    {
        // Clearing the selection first keeps no hidden button focused after the panels close.
        EventSystem.current.SetSelectedGameObject(null);
        mainPanel.SetActive(false);
        settingsPanel.SetActive(false);
        menuPanel.SetActive(false);
        exitPanel.SetActive(false);
        restartPanel.SetActive(false);
        DeactivateSelectors();
    }

    private void DeactivateSelectors()
    {
        restartSelect.SetActive(false);
        settingsSelect.SetActive(false);
        menuSelect.SetActive(false);
        exitSelect.SetActive(false);
    }

    /// <summary>
    /// Turning navigation off on the five main buttons keeps gamepad or keyboard focus inside an
    /// open side panel; Automatic restores it when the panel closes.
    /// </summary>
    private void SetNavigationGroup(bool set)
    {
        Navigation pauseNav = new Navigation();
        if (set) pauseNav.mode = Navigation.Mode.Automatic;
        else pauseNav.mode = Navigation.Mode.None;

        resumeButton.navigation = pauseNav;
        settingsButton.navigation = pauseNav;
        menuButton.navigation = pauseNav;
        exitButton.navigation = pauseNav;
        restartButton.navigation = pauseNav;
    }

    private void UpdateVolumes()
    {
        // Each source gets master times its own category, e.g. 0.8 × 0.5 = 0.4 for the music.
        metronomeProPrefabAss.volume = PlayerPrefs.GetFloat("MasterVolume") * PlayerPrefs.GetFloat("MusicVolume");
        introStuff.ass.volume = (PlayerPrefs.GetFloat("MasterVolume") * PlayerPrefs.GetFloat("EffectsVolume"));
    }

    public void Pause(bool activate)
    {
        Pause(activate, true);
    }

    public void Pause(bool activate, bool showMenu)
    {
        if(!pauseFadingMusic) StartCoroutine(PauseCorou(activate, showMenu));
    }

    /// <summary>
    /// With both volumes at 0.5 and counter at 0.1, the fade-out sets the volume to (1 − 0.1/0.2) ×
    /// 0.25 = 0.125. Each loop stops once counter reaches 0.2, so the last value written is close
    /// to, not exactly, the end value.
    /// </summary>
    IEnumerator PauseCorou(bool activate, bool showMenu)
    {
        float musicFadeDuration = 0.2f;

        // While captions are active the whole request is skipped: no state, time scale or panel
        // changes.
        if (!captionSystem.active)
        {
            if (!steamOverlayActive)
            {
                UpdateVolumes();
            }
            
            if (activate)
            {
                float counter = 0f;
                while (counter < musicFadeDuration)
                {
                    pauseFadingMusic = true;
                    metronomeProPrefabAss.volume = (1 - (counter / musicFadeDuration)) * PlayerPrefs.GetFloat("MasterVolume") * PlayerPrefs.GetFloat("MusicVolume");
                    counter += Time.unscaledDeltaTime;
                    yield return null;
                }
                pauseFadingMusic = false;

                Debug.Log("Pause On");
                // The pause flag and Time.timeScale change only after the fade has finished, so
                // gameplay keeps running during those 0.2 s.
                pause = true;
                Time.timeScale = 0;
                introStuff.ass.Pause();
                metronome_Player.PauseSong();

                if (showMenu)
                {
                    // The cursor is freed only for mouse input; other input states keep it hidden
                    // and locked.
                    if (InputControl.Instance.GetInputState() == eInputState.Mouse)
                    {
                        Cursor.visible = true;
                        Cursor.lockState = CursorLockMode.None;
                    }
                    mainPanel.SetActive(true);
                }
            }
            else
            {
                Debug.Log("Pause Off");

                // On resume the state is restored immediately, and only the music fade runs
                // afterwards.
                pause = false;
                Time.timeScale = 1;
                DeactivateAllPanels();
                introStuff.ass.UnPause();
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
                // The song is restarted here only when songStartDelay is zero or less.
                if (gameManager.songStartDelay <= 0) metronome_Player.PlaySong(false);
                SetNavigationGroup(true);

                float counter = 0f;
                while (counter < musicFadeDuration)
                {
                    pauseFadingMusic = true;
                    // Fades from 0 up to master × music, the reverse of the pause fade.
                    metronomeProPrefabAss.volume = (counter / musicFadeDuration) * PlayerPrefs.GetFloat("MasterVolume") * PlayerPrefs.GetFloat("MusicVolume");
                    counter += Time.unscaledDeltaTime;
                    yield return null;
                }
                pauseFadingMusic = false;
            }
        }
        yield return null;
    }

    public void ButtonResume()
    {
        Pause(false);
    }

    /// <summary>
    /// The return-to-editor option is shown only for level-editor levels; the method unsubscribes
    /// itself, so it runs once per load.
    /// </summary>
    private void CheckLevelType()
    {
        if (GameManager.actualLevel.type == LevelType._levelEditor)
        {
            returnToLevelEditorSpacer.SetActive(true);
            returnToLevelEditorPanel.SetActive(true);
        }
        else
        {
            returnToLevelEditorSpacer.SetActive(false);
            returnToLevelEditorPanel.SetActive(false);
        }
        GameManager.OnLevelLoad -= CheckLevelType;
    }

    public void ButtonReturnToLevelEditor()
    {
        // The static beat delegates are cleared before the level-end event and the transition, so
        // handlers of this scene are not left on them.
        ClearBeatDelegates();
        ScoreManager.OnLevelEnd.Invoke();
        TransitionManager.Instance.Transition("LevelEditor");
    }

    /// <summary>
    /// Each panel button works as a toggle. Opening a panel closes the others, focuses its first
    /// control, shows its selector and locks main-button navigation. A second call closes the panel
    /// and returns focus to the button that opened it.
    /// </summary>
    public void ButtonSettings()
    {
        if (!settingsPanel.activeSelf)
        {
            DeactivateRightPanels();
            settingsPanel.SetActive(true);
            settingsPanel.GetComponent<Animator>().SetTrigger("Enter");
            masterVolumeSlider.Select();
            DeactivateSelectors();
            settingsSelect.SetActive(true);
            SetNavigationGroup(false);
        }
        else
        {
            DeactivateSelectors();
            DeactivateRightPanels();
            settingsButton.Select();
            SetNavigationGroup(true);
        }
    }

    public void ButtonGoMenu()
    {
        if (!menuPanel.activeSelf)
        {
            DeactivateRightPanels();
            menuPanel.SetActive(true);
            menuCancelButton.Select();
            DeactivateSelectors();
            menuSelect.SetActive(true);
            SetNavigationGroup(false);
        }
        else
        {
            DeactivateSelectors();
            DeactivateRightPanels();
            menuButton.Select();
            SetNavigationGroup(true);
        }
    }

    public void ButtonConfirmMenu()
    {
        ClearBeatDelegates();
        ScoreManager.OnLevelEnd.Invoke();
        TransitionManager.Instance.Transition("MainMenu");
    }

    /// <summary>
    /// The panel is open when Cancel is pressed, so reusing the toggle closes it.
    /// </summary>
    public void ButtonCancelMenu()
    {
        ButtonGoMenu();
    }

    public void ButtonExitApp()
    {
        if (!exitPanel.activeSelf)
        {
            DeactivateRightPanels();
            exitPanel.SetActive(true);
            exitCancelButton.Select();
            DeactivateSelectors();
            exitSelect.SetActive(true);
            SetNavigationGroup(false);
        }
        else
        {
            DeactivateSelectors();
            DeactivateRightPanels();
            exitButton.Select();
            SetNavigationGroup(true);
        }
    }

    public void ButtonConfirmExit()
    {
        Application.Quit();
    }
    public void ButtonCancelExit()
    {
        ButtonExitApp();
    }

    public void ButtonRestartLevel()
    {
        if (!restartPanel.activeSelf)
        {
            DeactivateRightPanels();
            restartPanel.SetActive(true);
            restartCancelButton.Select();
            DeactivateSelectors();
            restartSelect.SetActive(true);
            SetNavigationGroup(false);
        }
        else
        {
            DeactivateSelectors();
            DeactivateRightPanels();
            restartButton.Select();
            SetNavigationGroup(true);
        }
    }

    public void ButtonConfirmRestart()
    {
        ClearBeatDelegates();
        ScoreManager.OnLevelEnd.Invoke();
        TransitionManager.Instance.Transition("GameScene");
    }
    public void ButtonCancelRestart()
    {
        ButtonRestartLevel();
    }

    private void ClearBeatDelegates()
    {
        GameManager.beat05 = null;
        GameManager.beat1 = null;
        GameManager.beat2 = null;
    }
    /// <summary>
    /// Each slider handler stores its value and then reapplies the combined volumes straight away.
    /// </summary>
    public void MasterVolumeSlider()
    {
        PlayerPrefs.SetFloat("MasterVolume", masterVolumeSlider.value);
        UpdateVolumes();
    }

    public void MusicVolumeSlider()
    {
        PlayerPrefs.SetFloat("MusicVolume", musicVolumeSlider.value);
        UpdateVolumes();
    }

    public void EffectsVolumeSlider()
    {
        PlayerPrefs.SetFloat("EffectsVolume", effectsVolumeSlider.value);
        UpdateVolumes();
    }

    /// <summary>
    /// Unlike the value written in Start, this stores lowercase "true"/"false".
    /// </summary>
    public void FullscreenOnValueChanged()
    {
        if (fullscreenToggle.isOn)
        {
            PlayerPrefs.SetString("fullscreen", "true");
            Screen.fullScreen = true;
        }
        else
        {
            PlayerPrefs.SetString("fullscreen", "false");
            Screen.fullScreen = false;
        }
    }

    public void DepthPerceptionOnValueChanged()
    {
        // The choice is stored and also applied at once through the spawner's tracking.
        if (depthPerceptionToggle.isOn)
        {
            PlayerPrefs.SetString("depthPerception", "true");
            enemiesSpawner.TrackingSetActive(true);
        }
        else
        {
            PlayerPrefs.SetString("depthPerception", "false");
            enemiesSpawner.TrackingSetActive(false);
        }
    }

    /// <summary>
    /// Only persists the choice; nothing in this class reads it back except Start.
    /// </summary>
    public void ShipFireSoundOnValueChanged()
    {
        if (shipFireSound.isOn) PlayerPrefs.SetString("shipFireSound", "true");
        else PlayerPrefs.SetString("shipFireSound", "false");
    }

    public void FadeOutVol(float time)
    {
        StartCoroutine(FadeOutVolCoroutine(time));
    }

    /// <summary>
    /// Fades from the stored volumes rather than the source's current volume, e.g. with time 2 and
    /// a start of 0.25 the volume is about 0.125 after one second. It uses scaled deltaTime, so it
    /// stalls while the game is paused. A time of zero or less skips the loop and leaves the volume
    /// unchanged.
    /// </summary>
    private IEnumerator FadeOutVolCoroutine(float time)
    {
        float x = 0;
        float initialVol = PlayerPrefs.GetFloat("MasterVolume") * PlayerPrefs.GetFloat("MusicVolume");

        while (x < time)
        {
            x += Time.deltaTime;
            float t = x / time;
            
            metronomeProPrefabAss.volume = Mathf.Lerp(initialVol, 0f, t);
            
            yield return new WaitForEndOfFrame();
        }
    }
}
