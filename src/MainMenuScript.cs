/*
 * Runs the main menu scene. At Start it restores saved settings and the chosen aircraft from
 * PlayerPrefs, then shows one side panel at a time (levels, aircraft select, editor, settings,
 * how-to, credits, exit) in response to UI toggles, mouse and controller input. Each panel switch
 * goes through DeactivateAllMenus, which plays the matching close animation, saves when leaving
 * aircraft select and hides every panel before the caller opens the next one. Level browsing fills
 * a details panel and streams the chosen song into a preview player, while aircraft selection
 * spins a three-station wheel gated by the unlock flags that Unlock computes. The inputBlock flag,
 * set by the slide and wheel coroutines, holds off bumper and Cancel input while those animations
 * run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Steamworks;

public class MainMenuScript : MonoBehaviour
{
    /// <summary>
    /// Index of the current aircraft, 0 to 2, shared statically so other scripts can read it. Start
    /// resets it to 0 before restoring the saved choice, and ButtonPlayLevel copies it onto the
    /// level being played.
    /// </summary>
    public static int aircraft;
    /// <summary>
    /// Unlock state per aircraft index 0 to 2, filled by Unlock. It stays all false until Unlock
    /// runs, so Cancel, RotateWheel and TurnOrangeAircraftButton treat every ship as locked before
    /// that.
    /// </summary>
    private bool[] aircraftState = new bool[3];
    /// <summary>
    /// When set, Unlock marks all three aircraft and the editor as unlocked, skipping the star and
    /// clear thresholds.
    /// </summary>
    public bool unlockAllContent = false;

    [Header("Dependencies")]
    public SongsArray songsArray;
    public SkinScript skinScript;
    public NowPlaying nowPlaying;
    public TransitionManager transitionManager;
    public GameObject transitionCanvas;

    [Header("Main Buttons")]
    [SerializeField] private GameObject panelSide;
    [SerializeField] private Toggle buttonLevels;
    [SerializeField] private Toggle buttonCoLevels;
    [SerializeField] private Toggle buttonAircraftSelect;
    [SerializeField] private Toggle buttonEditor;
    [SerializeField] private Toggle buttonSettings;
    [SerializeField] private Toggle buttonHowTo;
    [SerializeField] private Toggle buttonCredits;
    [SerializeField] private Toggle buttonExit;
    [SerializeField] private Button buttonExit_Cancel;
    [Space(10)]
    [SerializeField] private GameObject buttonDiscord;
    [SerializeField] private GameObject buttonOpenDiscord;
    [SerializeField] private GameObject buttonFeedback;
    /// <summary>
    /// Per-frame lerp factor for PopSlide. At 10 with a 0.016 s frame, each frame closes about 16%
    /// of the remaining distance.
    /// </summary>
    private float popSpeed = 10;

    [Header("Random Panels Stuff")]

    [Header("Ship Wheel")]
    [SerializeField] private Transform shipWheel;
    [SerializeField] private AnimationCurve shipWheelAnimation;
    [SerializeField] private float shipWheelSpinTime;

    //SETTINGS:
    [Header("Settings")]
    [SerializeField] private GameObject panelSettings;
    [SerializeField] private Slider masterVolumeSlider;
    [SerializeField] private Slider musicVolumeSlider;
    [SerializeField] private Slider effectsVolumeSlider;
    [SerializeField] private Toggle shipFireSound;
    [SerializeField] private Toggle fullscreenToggle;
    [SerializeField] private Toggle depthPerceptionToggle;
    [SerializeField] private Dropdown resolutionDropdown;
    [SerializeField] private Dropdown languagesDropdown;
    [SerializeField] private InputField frameRateInputField;
    
    //LEVELS:
    [Header("Levels Stuff")]
    [SerializeField] private GameObject panelLevels;
    [SerializeField] private GameObject panelLevelsCom;
    [SerializeField] private GameObject communityButtonsPanel;
    [SerializeField] private GameObject ofiEasyButtonsPanel;
    [SerializeField] private GameObject ofiMediumButtonsPanel;
    [SerializeField] private GameObject ofiHardButtonsPanel;
    /// <summary>
    /// Cached once in Start from each difficulty panel's children. They drive the DependencyCheck
    /// calls, the alpha reset and the staggered Enter animations.
    /// </summary>
    private SongButtonOfficial[] ofiEasyButtons;
    private SongButtonOfficial[] ofiMediumButtons;
    private SongButtonOfficial[] ofiHardButtons;
    /// <summary>
    /// Buttons under each official panel, in hierarchy order. ActivateSongButtonPanel selects the
    /// first interactable one so a controller has a starting point.
    /// </summary>
    private Button[] ofiEasyButtonsSel;
    private Button[] ofiMediumButtonsSel;
    private Button[] ofiHardButtonsSel;
    [SerializeField] private Button easyTab;
    [SerializeField] private Button mediumTab;
    [SerializeField] private Button hardTab;
    [SerializeField] private Text tabTitle;
    [SerializeField] private GameObject easySelect;
    [SerializeField] private GameObject mediumSelect;
    [SerializeField] private GameObject hardSelect;
    [SerializeField] private ScrollRect[] scrollers;

    [Header("Levels Details Panel")]
    [SerializeField] private GameObject levelDetailsPanel;

    [Header("Levels Details Unlocked")]
    [SerializeField] private GameObject levelDetailsUnlockedPanel;
    [SerializeField] private Image levelDetailsNameAuthorPanel;
    [SerializeField] private Image levelDetailsNameAuthorLines;
    [SerializeField] private Text levelDetailsLevelName;
    [SerializeField] private Text levelDetailsLevelAuthor;
    [SerializeField] private Text levelDetailsSongName;
    [SerializeField] private Text levelDetailsSongArtist;
    [SerializeField] private Text levelDetailsSongLength;
    [SerializeField] private Text levelDetailsBestScore;
    [SerializeField] private Image[] levelDetailsStars;
    [SerializeField] private Color levelDetailsStarsLit;
    [SerializeField] private Color levelDetailsStarsUnlit;

    [Header("Levels Details Locked")]
    [SerializeField] private GameObject levelDetailsLockedPanel;
    [SerializeField] private Text levelDetailsLockedLevelName;
    [SerializeField] private Text levelDetailsLockedStarsNeeded;

    //EDITOR:
    [Header("Level Editor")]
    [SerializeField] private GameObject panelEditor;
    [SerializeField] private GameObject lockedPanel;
    [SerializeField] private Text editorBlockText;

    //AIRCRAFT SELECT:
    [Header("Aircraft Select")]
    [SerializeField] private GameObject panelAircraftSelect;
    [SerializeField] private Button buttonAircraftSelectBack;
    [SerializeField] private Animator cameraAnim;

    [Header("Aircraft Select: Aircrafts")]
    [SerializeField] private GameObject panelAircrafts;
    [SerializeField] private GameObject panelSkins;
    [SerializeField] private Button aircraftButton_Ship;
    [SerializeField] private Button aircraftButton_UFO;
    [SerializeField] private Button aircraftButton_Rocket;
    [SerializeField] private GameObject aircraftButton_Ship_Select;
    [SerializeField] private GameObject aircraftButton_Ufo_Select;
    [SerializeField] private GameObject aircraftButton_Rocket_Select;

    [Header("Random")]
    [SerializeField] private GameObject panelFakeExit;
    [SerializeField] private GameObject panelExitConfirm;
    [SerializeField] private GameObject panelDiscord;
    [SerializeField] private GameObject panelHowTo;
    [SerializeField] private GameObject panelCredits;
    [SerializeField] private RectTransform popTarget;
    [SerializeField] private Transform[] shipRotators;
    [SerializeField] private GameObject[] controllerHuds;
    [SerializeField] private GameObject skinsLBRB;
    /// <summary>
    /// Set to "Easy", "Medium" or "Hard" only when an official panel is shown. The bumper handling
    /// in Update reads it to pick the neighbouring tab.
    /// </summary>
    private string activeTab;

    /// <summary>
    /// True while PopSlide or RotateWheel is animating. Bumpers, Cancel and ShipSelectorApply
    /// ignore input while it is set.
    /// </summary>
    private bool inputBlock = false;
    /// <summary>
    /// Original text colour of the aircraft-select back/apply button, captured in Start so
    /// RotateWheel can restore it after tinting it red for a locked ship.
    /// </summary>
    private Color applyColorSt;
    /// <summary>
    /// Set by Unlock from the cleared-song count or the unlock-all flag. ButtonEditor either loads
    /// the editor scene or shows the locked panel based on it.
    /// </summary>
    private bool editorUnlocked;
    /// <summary>
    /// Remembers which list ButtonLevels opened, so the Easy/Medium/Hard handlers know whether to
    /// show a prebuilt official panel or regenerate the shared community panel.
    /// </summary>
    private bool loadingOfficialLevels;
    /// <summary>
    /// Side panel position saved by ShipSelectIn, so ShipSelectorApply can slide the panel back to
    /// it. ShipSelectIn must have run first.
    /// </summary>
    private Vector3 menuStartPos;

    /// <summary>
    /// Guards ResolutionDropdownOnValueChange while FillResolutionDropdown sets options and value
    /// from code, so filling the list never changes the screen resolution or the saved pref.
    /// </summary>
    private bool fillingResolutionDropdown;

    /// <summary>
    /// Restores all persisted state and prepares the UI. Each PlayerPrefs key is either read into
    /// its control or, when missing, written with a default, so later reads always find a value.
    /// </summary>
    void Start()
    {
        //set the clock in 
        Time.timeScale = 1f;

        // With mouse input the cursor is shown and free. With controller input it is hidden and
        // locked, and navigation relies on the selection logic in Update.
        if (InputControl.Instance.GetInputState() == eInputState.Mouse)
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }
        else
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }

        //first thing: diable all menus:
        DeactivateAllMenus();

        // Taken before any wheel spin can tint the button red, so the value is the colour set up
        // in the scene.
        applyColorSt = buttonAircraftSelectBack.GetComponentInChildren<Text>().color;

        // Both events are static. UnsuscribeOnControllerChanged detaches both when a scene
        // transition starts, so the events stop calling into this component after the menu is
        // left.
        InputControl.OnControllerChanged += OnControllerChanged;
        TransitionManager.OnTransitionStart += UnsuscribeOnControllerChanged;

        // The fake exit panel is shown at start so DeactivateAllMenus can play its exit animations
        // when a panel closes.
        transitionCanvas.SetActive(true);
        levelDetailsLockedPanel.SetActive(false);
        levelDetailsUnlockedPanel.SetActive(false);
        levelDetailsPanel.SetActive(false);
        panelFakeExit.SetActive(true);

        //MENUS
        ofiEasyButtons = ofiEasyButtonsPanel.GetComponentsInChildren<SongButtonOfficial>();
        // GetComponentsInChildren returns components in hierarchy order, which sets both the
        // animation stagger order and the first-selectable search order later on.
        ofiMediumButtons = ofiMediumButtonsPanel.GetComponentsInChildren<SongButtonOfficial>();
        ofiHardButtons = ofiHardButtonsPanel.GetComponentsInChildren<SongButtonOfficial>();
        ofiEasyButtonsSel = ofiEasyButtonsPanel.GetComponentsInChildren<Button>();
        ofiMediumButtonsSel = ofiMediumButtonsPanel.GetComponentsInChildren<Button>();
        ofiHardButtonsSel = ofiHardButtonsPanel.GetComponentsInChildren<Button>();

        //PLAYER PREFS CRAP

        //Aircraft
        aircraft = 0;

        // A saved aircraft is applied only if it is still unlocked, otherwise it falls back to 0.
        // Skin buttons are not generated here, because the aircraft-select panel builds them when
        // it opens.
        if (PlayerPrefs.HasKey("aircraft"))
        {
            int aircr = PlayerPrefs.GetInt("aircraft");

            if (IsShipUnlocked(aircr))
            {
                // Going through AircraftSelectionChange also starts RotateWheel, so the wheel
                // visibly turns to the saved station. Choosing 0 while aircraft is already 0 does
                // nothing.
                AircraftSelectionChange(aircr, false);
            }
            else
            {
                AircraftSelectionChange(0, false);
            }
        }
        else
        {
            PlayerPrefs.SetInt("aircraft", 0);
        }

        //Volumes
        if (!PlayerPrefs.HasKey("MasterVolume")) { PlayerPrefs.SetFloat("MasterVolume", 0.5f); }
        if (!PlayerPrefs.HasKey("MusicVolume")) { PlayerPrefs.SetFloat("MusicVolume", 0.5f); }
        if (!PlayerPrefs.HasKey("EffectsVolume")) { PlayerPrefs.SetFloat("EffectsVolume", 0.5f); }
        // Defaults of 0.5 are written first, so these reads never fall back to GetFloat's own
        // default.
        masterVolumeSlider.value = PlayerPrefs.GetFloat("MasterVolume");
        musicVolumeSlider.value = PlayerPrefs.GetFloat("MusicVolume");
        effectsVolumeSlider.value = PlayerPrefs.GetFloat("EffectsVolume");

        //Frame Rate Cap
        if (PlayerPrefs.HasKey("FrameRateCap"))
        {
            // -1 means uncapped (targetFrameRate -1) and is shown as "-". For example, a saved 144
            // caps at 144 and shows "144".
            int savedFR = PlayerPrefs.GetInt("FrameRateCap");
            Application.targetFrameRate = savedFR;
            if (savedFR != -1)
            {
                frameRateInputField.text = savedFR.ToString();
            }
            else
            {
                frameRateInputField.text = "-";
            }
        }
        else
        {
            // The first run caps at the monitor's current refresh rate, e.g. 60 on a 60 Hz
            // display, and saves that as the pref.
            int screenRate = Screen.currentResolution.refreshRate;
            PlayerPrefs.SetInt("FrameRateCap", screenRate);
            Application.targetFrameRate = screenRate;
            frameRateInputField.text = screenRate.ToString(); ;
        }


        //Settings to set immediate On Off values
        MenuSFX.Instance.SetMute(true);

        //Ship Fire SOund Toggle
        if(PlayerPrefs.HasKey("shipFireSound"))
        {
            // This key is stored in lowercase "true"/"false", matching
            // ShipFireSoundOnValueChanged. Any other string counts as off.
            if(PlayerPrefs.GetString("shipFireSound") == "true")
            {
                shipFireSound.isOn = true;
            }
            else
            {
                shipFireSound.isOn = false;
            }
        }
        else
        {
            PlayerPrefs.SetString("shipFireSound", "true");
        }

        //Fullscreen Toggle
        if (Time.time < 10f)
        {
            // Time.time counts from game launch, so only a menu load in the first 10 seconds
            // trusts the saved fullscreen pref. Later returns to the menu overwrite the pref with
            // the actual Screen.fullScreen state.
            if (PlayerPrefs.HasKey("fullscreen"))
            {
                // This key uses bool.ToString casing, "True"/"False", the same casing
                // FullscreenOnValueChanged writes. A lowercase "true" would read as off.
                if (PlayerPrefs.GetString("fullscreen") == "True")
                {
                    fullscreenToggle.isOn = true;
                }
                else
                {
                    fullscreenToggle.isOn = false;
                }
            }
            else
            {
                PlayerPrefs.SetString("fullscreen", Screen.fullScreen.ToString());
            }
        }
        else
        {
            PlayerPrefs.SetString("fullscreen", Screen.fullScreen.ToString());
            if (PlayerPrefs.GetString("fullscreen") == "True")
            {
                fullscreenToggle.isOn = true;
            }
            else
            {
                fullscreenToggle.isOn = false;
            }
        }

        //Resolution Dropdown
        if (fullscreenToggle.isOn)
        {
            // In fullscreen the dropdown is preselected from the display's current mode. In a
            // window it uses the last resolution the user picked, else "1920 x 1080".
            // FillResolutionDropdown falls back to the last entry when the string is not offered.
            FillResolutionDropdown(Screen.currentResolution.width + " x " + Screen.currentResolution.height);
        }
        else if(PlayerPrefs.HasKey("lastCurrentResolution"))
        {
            string currentRes = PlayerPrefs.GetString("lastCurrentResolution");
            FillResolutionDropdown(currentRes);
        }
        else
        {
            FillResolutionDropdown("1920 x 1080");
        }

        //Depth Perception Toggle
        if (PlayerPrefs.HasKey("depthPerception"))
        {
            // Same lowercase "true"/"false" convention as shipFireSound, written by
            // DepthPerceptionOnValueChanged.
            if (PlayerPrefs.GetString("depthPerception") == "true")
            {
                depthPerceptionToggle.isOn = true;
            }
            else
            {
                depthPerceptionToggle.isOn = false;
            }
        }
        else
        {
            PlayerPrefs.SetString("depthPerception", "true");
        }

        //Setting dropdowns
        if (PlayerPrefs.HasKey("languagePref"))
        {
            // The saved int is used directly as the dropdown index, so it must match the order of
            // the dropdown's language options.
            languagesDropdown.interactable = false;
            languagesDropdown.value = PlayerPrefs.GetInt("languagePref");
            languagesDropdown.interactable = true;
        }
        else
        {
            languagesDropdown.interactable = false;
            // On first run the system language index from LocalizationManager becomes the saved
            // preference and the dropdown value.
            int sysLan = LocalizationManager.instance.GetSystemLanguageInt();
            PlayerPrefs.SetInt("languagePref", sysLan);
            languagesDropdown.value = sysLan;
            languagesDropdown.interactable = true;
        }

        //Unmuting settings only after this equals point
        MenuSFX.Instance.SetMute(false);

        // Steam rich presence uses a localization token, not literal text.
        SteamFriends.SetRichPresence("steam_display", "#Status_AtMainMenu");
    }

    /// <summary>
    /// Handles three kinds of input each frame: selecting something when a controller axis moves
    /// with nothing selected, bumper tab switching, and Cancel closing the open panel.
    /// </summary>
    void Update ()
    {
        //auto select bullshit:
        if (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0)
        {
            // Picks the interactable, navigable Selectable with the greatest world y, i.e. the
            // topmost one. furthestPoint starts at 0, so a candidate whose y is 0 or below is
            // never chosen, and if none qualify nothing is selected.
            if (EventSystem.current.currentSelectedGameObject == null)
            {
                //SELECTION OVERRIDE
                Selectable[] buttons = FindObjectsOfType<Selectable>();

                GameObject targetObj = null;
                float furthestPoint = 0.0f;

                foreach (Selectable button in buttons)
                {
                    if (button.interactable)
                    {
                        if (button.navigation.mode != Navigation.Mode.None)
                        {
                            if(button.transform.position.y > furthestPoint)
                            {
                                targetObj = button.gameObject;
                                furthestPoint = targetObj.transform.position.y;
                            }
                        }
                    }
                }
                if (targetObj != null)
                {
                    // For 0.1 s the newly selected object has no navigation, so the same axis
                    // input cannot move the selection off it straight away. ResetNavigation then
                    // puts back the navigation saved in origNav.
                    EventSystem.current.SetSelectedGameObject(targetObj);
                    var origNav = targetObj.GetComponent<Selectable>().navigation;
                    Navigation newNav = new Navigation();
                    newNav.mode = Navigation.Mode.None;
                    targetObj.GetComponent<Selectable>().navigation = newNav;
                    StartCoroutine(ResetNavigation(targetObj.GetComponent<Selectable>(), origNav));
                }
            }
        }
        //tabs:
        if (Input.GetButtonDown("Bumper_L") && !inputBlock)
        {
            // Left bumper steps one tab left on the levels panel and stops at Easy. On aircraft
            // select it turns the wheel left, wrapping from 0 to 2. Invoking a tab's onClick runs
            // the same handlers as a click.
            if (panelLevels.activeSelf)
            {
                switch (activeTab)
                {
                    case "Easy":
                        break;
                    case "Medium":
                        easyTab.onClick.Invoke();
                        break;
                    case "Hard":
                        mediumTab.onClick.Invoke();
                        break;
                    default:
                        break;
                }
            }
            else if (panelAircraftSelect.activeSelf)
            {
                AircraftSelectionLeft();
            }
        }
        if (Input.GetButtonDown("Bumper_R") && !inputBlock)
        {
            if (panelLevels.activeSelf)
            {
                switch (activeTab)
                {
                    case "Easy":
                        mediumTab.onClick.Invoke();
                        break;
                    case "Medium":
                        hardTab.onClick.Invoke();
                        break;
                    case "Hard":
                        break;
                    default:
                        break;
                }
            }
            else if (panelAircraftSelect.activeSelf)
            {
                AircraftSelectionRight();
            }
        }

        //button press:
        if (Input.GetButtonDown("Cancel") && !inputBlock)
        {
            // While the displayed aircraft is locked, Cancel does nothing, so the player cannot
            // back out of aircraft select on a ship they cannot use.
            if (!aircraftState[aircraft])
            {
                return;
            }
            if (panelLevels.activeSelf)
            {
                if (!panelLevelsCom.activeSelf)
                {
                    buttonLevels.Select();
                    buttonLevels.isOn = false;
                }
                else
                {
                    buttonCoLevels.Select();
                    buttonCoLevels.isOn = false;
                }
                SetNavigationGroup(true);
            }
            else if (panelAircraftSelect.activeSelf)
            {
                ShipSelectorApply();
            }
            else if (panelEditor.activeSelf)
            {
                EditorClose();
            }
            else if (panelSettings.activeSelf)
            {
                buttonSettings.Select();
                buttonSettings.isOn = false;
                SetNavigationGroup(true);
            }
            else if (panelHowTo.activeSelf)
            {
                buttonHowTo.Select();
                buttonHowTo.isOn = false;
                SetNavigationGroup(true);
            }
            else if (panelCredits.activeSelf)
            {
                buttonCredits.Select();
                buttonCredits.isOn = false;
                SetNavigationGroup(true);
            }
            else if (panelExitConfirm.activeSelf)
            {
                buttonExit.Select();
                buttonExit.isOn = false;
                SetNavigationGroup(true);
            }
            // Runs after every Cancel, including when no panel matched, so Cancel always leaves
            // the menu with all panels closed.
            DeactivateAllMenus();
        }
	}

    /// <summary>
    /// Coroutine used by Update to restore a Selectable's navigation after 0.1 s of game time.
    /// </summary>
    IEnumerator ResetNavigation(Selectable sel, Navigation nav)
    {
        yield return new WaitForSeconds(0.1f);
        sel.navigation = nav;
    }

    /// <summary>
    /// Detaches both static handlers, including itself. It is subscribed to OnTransitionStart, so
    /// it runs once when the scene starts to change.
    /// </summary>
    public void UnsuscribeOnControllerChanged()
    {
        InputControl.OnControllerChanged -= OnControllerChanged;
        TransitionManager.OnTransitionStart -= UnsuscribeOnControllerChanged;
    }

    /// <summary>
    /// Shows the controller button hints for controller input and hides them otherwise. Null
    /// entries in controllerHuds are skipped.
    /// </summary>
    public void OnControllerChanged(eInputState state)
    {
        if (state == eInputState.Controller)
        {
            foreach (GameObject hud in controllerHuds)
            {
                if (hud != null)
                {
                    hud.SetActive(true);
                }
            }
            // The skins bumper hint is hidden whenever both UFO and Rocket are locked, whatever
            // the input device.
            if (!aircraftState[1] && !aircraftState[2])
            {
                skinsLBRB.SetActive(false);
            }
        }
        else//if state == mouse or keyboard
        {
            foreach (GameObject hud in controllerHuds)
            {
                if (hud != null)
                {
                    hud.SetActive(false);
                }
            }
            if (!aircraftState[1] && !aircraftState[2])
            {
                skinsLBRB.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Toggle handler for both the official and community level buttons. The panel opens only when
    /// one of them is on and the panel is closed. Any other case closes everything and gives
    /// navigation back to the main toggles.
    /// </summary>
    public void ButtonLevels (bool official)
    {
        if (buttonLevels.isOn || buttonCoLevels.isOn)
        {
            if (!panelLevels.activeSelf)
            {
                // Menu sounds are muted during the setup and unmuted once it is done, around the
                // tab selection that EasySongsButton triggers.
                MenuSFX.Instance.SetMute(true);
                DeactivateAllMenus();
                SetCornerButtons(false);
                panelLevels.SetActive(true);
                panelLevels.GetComponentInChildren<Animator>().SetTrigger("Enter");
                SetNavigationGroup(false);

                // Must be set before EasySongsButton, which reads it to choose between the
                // official Easy panel and the community list.
                loadingOfficialLevels = official;
                songsArray.RefreshComunityLevelsLists();
                EasySongsButton();
                if (official)
                {
                    // "D2" pads to two digits. For example, 7 buttons show "07" and 12 show "12".
                    songsArray.easyLvlCount.text = ofiEasyButtons.Count().ToString("D2");
                    songsArray.mediumLvlCount.text = ofiMediumButtons.Count().ToString("D2");
                    songsArray.hardLvlCount.text = ofiHardButtons.Count().ToString("D2");
                }           

                MenuSFX.Instance.SetMute(false);
            }
            else
            {
                DeactivateAllMenus();
                SetNavigationGroup(true);
            }
        }
        else
        {
            DeactivateAllMenus();
            SetNavigationGroup(true);
        }

        // Always runs last, so every scroll list returns to the top whether the panel opened or
        // closed.
        ResetScrollers();
    }

    /// <summary>
    /// The side panel slides first through ShipSelectIn. The aircraft panel itself is shown 0.5 s
    /// later by DelayedMenuAnim. Skin buttons are built immediately for the current aircraft.
    /// </summary>
    public void ButtonAircraftSelect ()
    {
        if (!panelAircraftSelect.activeSelf && buttonAircraftSelect.isOn)
        {
            DeactivateAllMenus();
            SetCornerButtons(false);

            Invoke("DelayedMenuAnim", 0.5f);
            ShipSelectIn();

            skinScript.CreateButtons(aircraft);
        }
    }

    /// <summary>
    /// With the editor unlocked, every Selectable is disabled and the LevelEditor scene transition
    /// starts. Otherwise an informational editor panel opens.
    /// </summary>
    public void ButtonEditor()
    {
        if (!panelEditor.activeSelf && buttonEditor.isOn)
        {
            if (editorUnlocked)
            {
                DeactivateAllMenus();

                // Disabling all Selectables stops input from opening panels or starting a second
                // transition while the scene change is running.
                Selectable[] selectables = FindObjectsOfType<Selectable>();
                foreach (Selectable sel in selectables)
                {
                    sel.interactable = false;
                }

                SteamFriends.SetRichPresence("steam_display", "#Status_Editing");

                TransitionManager.Instance.Transition("LevelEditor");
            }
            else
            {
                DeactivateAllMenus();
                SetCornerButtons(false);
                panelEditor.SetActive(true);
                panelEditor.GetComponent<Animator>().SetTrigger("Enter");
                SetNavigationGroup(false);
            }
        }
        else
        {
            DeactivateAllMenus();
            SetNavigationGroup(true);
        }
    }

    /// <summary>
    /// Opens settings with focus on the master volume slider so a controller can adjust settings at
    /// once.
    /// </summary>
    public void ButtonSettings()
    {
        if (!panelSettings.activeSelf && buttonSettings.isOn)
        {
            DeactivateAllMenus();
            SetCornerButtons(false);
            panelSettings.SetActive(true);
            panelSettings.GetComponent<Animator>().SetTrigger("Enter");
            masterVolumeSlider.Select();
            SetNavigationGroup(false);
        }
        else
        {
            DeactivateAllMenus();
            SetNavigationGroup(true);
        }
    }

    public void ButtonHowTo()
    {
        if (!panelHowTo.activeSelf && buttonHowTo.isOn)
        {
            DeactivateAllMenus();
            SetCornerButtons(false);
            panelHowTo.SetActive(true);
            // Clears the selection because this panel has no buttons to focus. The next axis
            // movement then lets Update pick the topmost selectable.
            EventSystem.current.SetSelectedGameObject(null);
            panelHowTo.GetComponent<Animator>().SetTrigger("Enter");
            SetNavigationGroup(false);
        }
        else
        {
            DeactivateAllMenus();
            SetNavigationGroup(true);
        }
    }

    public void ButtonCredits()
    {
        if (!panelCredits.activeSelf && buttonCredits.isOn)
        {
            DeactivateAllMenus();
            SetCornerButtons(false);
            panelCredits.SetActive(true);
            EventSystem.current.SetSelectedGameObject(null);
            panelCredits.GetComponent<Animator>().SetTrigger("Enter");
            SetNavigationGroup(false);
        }
        else
        {
            DeactivateAllMenus();
            SetNavigationGroup(true);
        }
    }

    /// <summary>
    /// Opens the exit confirmation with Cancel focused, so an accidental confirm press does not
    /// quit.
    /// </summary>
    public void ButtonExit()
    {
        if (!panelExitConfirm.activeSelf && buttonExit.isOn)
        {
            DeactivateAllMenus();
            SetCornerButtons(false);
            panelExitConfirm.SetActive(true);
            EventSystem.current.SetSelectedGameObject(null);
            panelExitConfirm.GetComponent<Animator>().SetTrigger("Enter");
            SetNavigationGroup(false);
            buttonExit_Cancel.Select();
        }
        else
        {
            DeactivateAllMenus();
            SetNavigationGroup(true);
        }
    }
    /// <summary>
    /// Closes the confirmation and returns focus and the toggle state to the exit button, like
    /// Cancel does in Update.
    /// </summary>
    public void ButtonExit_Cancel()
    {
        DeactivateAllMenus();
        buttonExit.Select();
        buttonExit.isOn = false;
        SetNavigationGroup(true);
    }
    /// <summary>
    /// Closes the panels first so the exit animation trigger fires before the application quits.
    /// </summary>
    public void ButtonExit_Confirm()
    {
        DeactivateAllMenus();
        Application.Quit();
    }
    
    //HELPER FUNCS:
    private void SetCornerButtons(bool state)
    {
        // Hides or shows the Discord and feedback shortcuts. Opened panels hide them, and
        // DeactivateAllMenus shows them again.
        buttonDiscord.SetActive(state);
        buttonFeedback.SetActive(state);
    }

    /// <summary>
    /// Puts every registered scroll list back at the top (normalized 1 is the top edge).
    /// </summary>
    private void ResetScrollers()
    {
        foreach(ScrollRect scroll in scrollers)
        {
            scroll.verticalNormalizedPosition = 1f;
        }
    }

    /// <summary>
    /// Central close routine that runs before any panel opens. The panel checks must come before
    /// the SetActive(false) calls below, because they decide which close animation plays and
    /// whether to save.
    /// </summary>
    private void DeactivateAllMenus()
    {
        // Leaving aircraft select is where the current save data is written to disk, so skin and
        // ship choices made there persist.
        if (panelAircraftSelect.activeSelf)
        {
            SaveLoad.Save(Global.currentSaveData, Global.saveFilePath);
        }
        // Picks one exit animation: ExitShort for the level list with no details open, ExitSpecial
        // for aircraft select, Exit for any other open panel. When nothing is open, no trigger
        // fires.
        if (panelFakeExit.activeSelf)
        {
            if (panelLevels.activeSelf && !levelDetailsPanel.activeSelf)
            {
                panelFakeExit.GetComponent<Animator>().SetTrigger("ExitShort");
            }
            else if (panelAircraftSelect.activeSelf)
            {
                panelFakeExit.GetComponent<Animator>().SetTrigger("ExitSpecial");
            }
            else if (panelLevels.activeSelf || panelEditor.activeSelf || panelSettings.activeSelf ||
                panelHowTo.activeSelf || panelCredits.activeSelf || panelDiscord.activeSelf || panelExitConfirm.activeSelf)
            {
                panelFakeExit.GetComponent<Animator>().SetTrigger("Exit");
            }
        }

        // Every panel is hidden unconditionally, so callers can open the next one without tracking
        // which was open.
        panelLevels.SetActive(false);
        levelDetailsPanel.SetActive(false);
        panelAircraftSelect.SetActive(false);
        panelEditor.SetActive(false);
        panelSettings.SetActive(false);
        panelHowTo.SetActive(false);
        panelCredits.SetActive(false);
        panelDiscord.SetActive(false);
        panelExitConfirm.SetActive(false);
        SetCornerButtons(true);
    }

    /// <summary>
    /// Enables or disables all main menu toggles plus the aircraft-select back button. PopSlide
    /// uses it to block clicks while the side panel moves.
    /// </summary>
    private void SetInteractableButtons(bool state)
    {
        buttonLevels.interactable = state;
        buttonCoLevels.interactable = state;
        buttonAircraftSelect.interactable = state;
        buttonEditor.interactable = state;
        buttonSettings.interactable = state;
        buttonHowTo.interactable = state;
        buttonCredits.interactable = state;
        buttonExit.interactable = state;
        buttonAircraftSelectBack.interactable = state;
    }

    /// <summary>
    /// Gives the main toggles Explicit navigation (true) or none (false). With None, controller
    /// navigation never moves focus onto the side menu while a panel is open. Both come from a
    /// fresh Navigation, so any selectOn links are left empty.
    /// </summary>
    private void SetNavigationGroup(bool set)
    {
        Navigation nav = new Navigation();
        if (set == true)
        {
            nav.mode = Navigation.Mode.Explicit;
        }
        else if (set == false)
        {
            nav.mode = Navigation.Mode.None;
        }
        buttonLevels.navigation = nav;
        buttonCoLevels.navigation = nav;
        buttonAircraftSelect.navigation = nav;
        buttonEditor.navigation = nav;
        buttonSettings.navigation = nav;
        buttonHowTo.navigation = nav;
        buttonCredits.navigation = nav;
        buttonExit.navigation = nav;
    }

    // COntent unlocks:
    public void Unlock()
    {
        // Unlock-all forces every flag on. Otherwise each ship uses IsShipUnlocked, and the editor
        // and community levels button unlock at 5 or more cleared songs.
        if (unlockAllContent == true)
        {
            aircraftState[0] = true;
            aircraftState[1] = true;
            aircraftState[2] = true;
            editorUnlocked = true;
            buttonCoLevels.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            aircraftState[0] = IsShipUnlocked(0);
            aircraftState[1] = IsShipUnlocked(1);
            aircraftState[2] = IsShipUnlocked(2);

            editorUnlocked = false;
            // For example, 4 cleared songs keep the editor locked and the community button hidden,
            // while 5 reveal the button's parent and unlock the editor.
            if (SongsArray.clearedSongs >= 5)
            {
                editorUnlocked = true;
                buttonCoLevels.transform.parent.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Ship 0 is always available, ship 1 needs 30 or more total stars, ship 2 needs 8 or more
    /// perfect songs. Any other index returns false.
    /// </summary>
    bool IsShipUnlocked(int ship)
    {
        if (ship == 0)
        {
            return true;
        }
        if (ship == 1 && SongsArray.totalStars >= 30)
        {
            return true;
        }
        if (ship == 2 && SongsArray.perfectSongs >= 8)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shows or hides the locked-ship notice with a fade. It expects the panel's first child to
    /// hold a Text and its second child an Image.
    /// </summary>
    void LockedPopup(bool active)
    {
        if (active)
        {
            lockedPanel.SetActive(true);
            if (aircraft == 1)
            {
                lockedPanel.GetComponentInChildren<Text>().text = LocalizationManager.instance.GetLocalizedValue("locked_ship_reason");
            }
            if (aircraft == 2)
            {
                lockedPanel.GetComponentInChildren<Text>().text = LocalizationManager.instance.GetLocalizedValue("locked_ship_reason");
            }
            // Alpha goes to 0 instantly, then fades to 1 over 0.2 s, so each show starts from
            // invisible even if the panel was mid-fade.
            lockedPanel.GetComponent<Image>().CrossFadeAlpha(0, 0, true);
            lockedPanel.transform.GetChild(0).GetComponent<Text>().CrossFadeAlpha(0, 0, true);
            lockedPanel.transform.GetChild(1).GetComponent<Image>().CrossFadeAlpha(0, 0, true);
            lockedPanel.GetComponent<Image>().CrossFadeAlpha(1, 0.2f, true);
            lockedPanel.transform.GetChild(0).GetComponent<Text>().CrossFadeAlpha(1, 0.2f, true);
            lockedPanel.transform.GetChild(1).GetComponent<Image>().CrossFadeAlpha(1, 0.2f, true);
        }
        else
        {
            lockedPanel.GetComponent<Image>().CrossFadeAlpha(0, 0.1f, true);
            lockedPanel.transform.GetChild(0).GetComponent<Text>().CrossFadeAlpha(0, 0.1f, true);
            lockedPanel.transform.GetChild(1).GetComponent<Image>().CrossFadeAlpha(0, 0.1f, true);
            // The fade out takes 0.1 s, and FadePopup deactivates the panel once it ends, so the
            // panel stays visible while fading.
            Invoke("FadePopup", 0.1f);
        }
    }
    /// <summary>
    /// Invoked by name from LockedPopup, so renaming it breaks the delayed hide.
    /// </summary>
    private void FadePopup()
    {
        lockedPanel.SetActive(false);
    }

    /// <summary>
    /// Single-argument overload for UI events, which always rebuilds the skin buttons.
    /// </summary>
    public void AircraftSelectionChange(int changeTo)
    {
        AircraftSelectionChange(changeTo, true);
    }
    /// <summary>
    /// Spins the wheel toward the target and records the choice. The direction is right when the
    /// target is the next index in the cycle 0→1→2→0 and left otherwise, e.g. 2→0 turns right and
    /// 0→2 turns left. Selecting the current aircraft does nothing.
    /// </summary>
    public void AircraftSelectionChange(int changeTo, bool generateSkinButtons)
    {
        if (aircraft != changeTo)
        {
            if (aircraft == 0)
            {
                if (changeTo == 1)
                {
                    StartCoroutine(RotateWheel(true));
                }
                else
                {
                    StartCoroutine(RotateWheel(false));
                }
            }
            else if (aircraft == 1)
            {
                if (changeTo == 2)
                {
                    StartCoroutine(RotateWheel(true));
                }
                else
                {
                    StartCoroutine(RotateWheel(false));
                }
            }
            else if (aircraft == 2)
            {
                if (changeTo == 0)
                {
                    StartCoroutine(RotateWheel(true));
                }
                else
                {
                    StartCoroutine(RotateWheel(false));
                }
            }

            // Set after StartCoroutine returns, once RotateWheel has run up to its first yield.
            // RotateWheel reads aircraft only after its loop, so its final snap uses this new
            // value.
            aircraft = changeTo;
            TurnOrangeAircraftButton(aircraft);

            if (generateSkinButtons)
            {
                skinScript.CreateButtons(aircraft);
            }
        }
    }

    /// <summary>
    /// Cycles right with wrap, 2 → 0. Unlike AircraftSelectionChange it always spins, even when the
    /// result is the same slot.
    /// </summary>
    public void AircraftSelectionRight()
    {
        if (aircraft < 2)
        {
            aircraft += 1;
        }
        else
        {
            aircraft = 0;
        }
        StartCoroutine(RotateWheel(true));
        skinScript.CreateButtons(aircraft);
        TurnOrangeAircraftButton(aircraft);
    }

    /// <summary>
    /// Cycles left with wrap, 0 → 2, spins the wheel left and rebuilds skins for the new aircraft.
    /// </summary>
    public void AircraftSelectionLeft()
    {
        if (aircraft > 0)
        {
            aircraft -= 1;
        }
        else
        {
            aircraft = 2;
        }
        StartCoroutine(RotateWheel(false));
        skinScript.CreateButtons(aircraft);
        TurnOrangeAircraftButton(aircraft);

    }

    /// <summary>
    /// Shows only the highlight for the given aircraft index. The preference is saved only for an
    /// unlocked ship, so browsing onto a locked one never becomes the saved choice.
    /// </summary>
    private void TurnOrangeAircraftButton(int aircraft)
    {
        aircraftButton_Ship_Select.SetActive(false);
        aircraftButton_Ufo_Select.SetActive(false);
        aircraftButton_Rocket_Select.SetActive(false);

        if (aircraft == 0)
        {
            aircraftButton_Ship_Select.SetActive(true);
        }
        else if (aircraft == 1)
        {
            aircraftButton_Ufo_Select.SetActive(true);
        }
        else if (aircraft == 2)
        {
            aircraftButton_Rocket_Select.SetActive(true);
        }
        if (aircraftState[aircraft])
        {
            PlayerPrefs.SetInt("aircraft", aircraft);
        }
    }

    /// <summary>
    /// Confirms the aircraft and leaves the selector. It slides the side panel back to
    /// menuStartPos, unfocuses the camera and plays the chosen ship's spin. shipRotators must have
    /// an entry for each aircraft index.
    /// </summary>
    public void ShipSelectorApply()
    {
        if (!inputBlock)
        {
            buttonAircraftSelect.isOn = false;
            DeactivateAllMenus();
            // PopSlide with false re-enables the main buttons and selects the aircraft toggle when
            // it arrives.
            StartCoroutine(PopSlide(panelSide.transform, menuStartPos, false));
            cameraAnim.SetTrigger("UnFocus");
            shipRotators[aircraft].GetComponent<ShipRotation>().SpinToWin();
        }
    }

    /// <summary>
    /// Closes the locked-editor panel and returns focus to the editor toggle.
    /// </summary>
    public void EditorClose()
    {
        buttonEditor.Select();
        buttonEditor.isOn = false;
        DeactivateAllMenus();
        SetNavigationGroup(true);
    }

    /// <summary>
    /// Moves pop toward targetPos with a frame-rate-scaled lerp until within 0.5 units, then snaps
    /// it exactly. Input is blocked for the whole slide.
    /// </summary>
    IEnumerator PopSlide(Transform pop, Vector3 targetPos, bool intoAircraftSelect)
    {
        inputBlock = true;

        SetInteractableButtons(false);

        // The lerp never reaches the target exactly, so the 0.5 threshold ends the loop. For
        // example, a 300-unit gap with a 0.16 factor per frame falls below 0.5 after about 37
        // frames.
        while (Vector3.Distance(pop.position, targetPos) > 0.5f)
        {
            pop.position = Vector3.Lerp(pop.position, targetPos, popSpeed * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }

        pop.position = targetPos;

        // When going in, only the back/apply button is enabled so the player can leave. When
        // coming out, all main buttons come back and the aircraft toggle gets focus.
        if (intoAircraftSelect)
        {
            buttonAircraftSelectBack.interactable = true;
        }
        else
        {
            SetInteractableButtons(true);
            buttonAircraftSelect.Select();
        }

        inputBlock = false;
    }

    /// <summary>
    /// Saves the side panel's current position, then slides it horizontally to popTarget's x,
    /// keeping its y and z.
    /// </summary>
    private void ShipSelectIn()
    {
        menuStartPos = panelSide.transform.position;
        StartCoroutine(PopSlide(panelSide.transform, new Vector3(popTarget.position.x,panelSide.transform.position.y,panelSide.transform.position.z), true));

        cameraAnim.SetTrigger("Focus");
    }
    
    /// <summary>
    /// Runs 0.5 s after the aircraft toggle (through Invoke) so the panel appears after the slide
    /// and camera focus start. It invokes the current aircraft's button to run that button's own
    /// click handlers.
    /// </summary>
    private void DelayedMenuAnim()
    {
        panelAircraftSelect.SetActive(true);
        panelAircrafts.GetComponent<Animator>().SetTrigger("Enter");
        panelSkins.GetComponent<Animator>().SetTrigger("Enter");
        switch (aircraft)
        {
            case 0:
                aircraftButton_Ship.onClick.Invoke();
                break;
            case 1:
                aircraftButton_UFO.onClick.Invoke();
                break;
            case 2:
                aircraftButton_Rocket.onClick.Invoke();
                break;
            default:
                break;
        }

        TurnOrangeAircraftButton(aircraft);
    }

    /// <summary>
    /// Turns the wheel by 120 degrees over shipWheelSpinTime seconds, shaped by shipWheelAnimation.
    /// It then snaps to the exact station for the current aircraft and gates the apply button on
    /// that aircraft's unlock state.
    /// </summary>
    IEnumerator RotateWheel(bool right)
    {
        inputBlock = true;

        aircraftButton_Ship.interactable = false;
        aircraftButton_UFO.interactable = false;
        aircraftButton_Rocket.interactable = false;

        // Progress from 0 to 1. For example, with a 0.5 s spin time and 0.02 s frames, it takes 25
        // frames.
        float count = 0f;

        float initialAngle;
        Vector3 axis;
        // The axis is not read, so initialAngle is only a good yaw start if the wheel rotates
        // about +Y; the end of the spin snaps to an exact angle anyway.
        shipWheel.transform.rotation.ToAngleAxis(out initialAngle, out axis);

        // Any locked notice from the previous ship fades out as the spin starts.
        LockedPopup(false);

        float increment;
        while (count < 1)
        {
            count += Time.deltaTime / shipWheelSpinTime;
            // The curve maps progress to a fraction of the 120-degree turn. A curve that ends at 1
            // gives exactly one station, and overshoot on the last frame is removed by the snap
            // below.
            increment = shipWheelAnimation.Evaluate(count) * 120;
            if (right)
            {
                shipWheel.transform.rotation = Quaternion.Euler(0f, initialAngle + increment, 0f);
            }
            else
            {
                shipWheel.transform.rotation = Quaternion.Euler(0f, initialAngle - increment, 0f);
            }
            yield return new WaitForEndOfFrame();
        }
        // Stations are at 0, 120 and 240 degrees of yaw for aircraft 0, 1 and 2.
        if (aircraft == 0)
        {
            shipWheel.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        }
        else if (aircraft == 1)
        {
            shipWheel.transform.rotation = Quaternion.Euler(0f, 120f, 0f);
        }
        else if (aircraft == 2)
        {
            shipWheel.transform.rotation = Quaternion.Euler(0f, 240f, 0f);
        }

        aircraftButton_Ship.interactable = true;
        aircraftButton_UFO.interactable = true;
        aircraftButton_Rocket.interactable = true;

        // For a locked ship the notice shows and the apply button is disabled and tinted red. For
        // an unlocked one the button is restored and focused, but only while the selector panel is
        // visible.
        if (!aircraftState[aircraft])
        {
            LockedPopup(true);
            buttonAircraftSelectBack.interactable = false;
            buttonAircraftSelectBack.GetComponentInChildren<Text>().color = Color.red;
        }
        else
        {
            buttonAircraftSelectBack.interactable = true;
            buttonAircraftSelectBack.GetComponentInChildren<Text>().color = applyColorSt;
            if (panelAircraftSelect.activeSelf)
            {
                buttonAircraftSelectBack.Select();
            }
        }

        inputBlock = false;
    }

    //SETTINGSSSSSSSS

    //On Value Changed Sliders Set the actual pref values
    public void MasterVolumeSlider ()
    {
        // Each slider only stores its value. Reading the volume prefs and applying them to audio
        // happens outside this class.
        PlayerPrefs.SetFloat("MasterVolume", masterVolumeSlider.value);
    }
    public void MusicVolumeSlider ()
    {
        PlayerPrefs.SetFloat("MusicVolume", musicVolumeSlider.value);
    }
    public void EffectsVolumeSlider ()
    {
        PlayerPrefs.SetFloat("EffectsVolume", effectsVolumeSlider.value);
    }

    /// <summary>
    /// Writes "True"/"False" in the same casing that Start compares against, and applies the mode
    /// immediately.
    /// </summary>
    public void FullscreenOnValueChanged ()
    {
        if (fullscreenToggle.isOn)
        {
            PlayerPrefs.SetString("fullscreen", "True");
            Screen.fullScreen = true;
        }
        else
        {
            PlayerPrefs.SetString("fullscreen", "False");
            Screen.fullScreen = false;
        }
    }

    /// <summary>
    /// Stores the flag only. Nothing in this class reads it beyond setting up the toggle.
    /// </summary>
    public void DepthPerceptionOnValueChanged()
    {
        if (depthPerceptionToggle.isOn)
        {
            PlayerPrefs.SetString("depthPerception", "true");
        }
        else
        {
            PlayerPrefs.SetString("depthPerception", "false");
        }
    }

    /// <summary>
    /// Rebuilds the dropdown with unique "W x H" strings from Screen.resolutions, keeping only 60
    /// Hz modes of the listed aspect ratios, and preselects currentRes. The guard flag stays on
    /// throughout so value changes made here are ignored.
    /// </summary>
    private void FillResolutionDropdown(string currentRes)
    {
        fillingResolutionDropdown = true;

        resolutionDropdown.ClearOptions();

        Resolution[] resolutions = Screen.resolutions;
        List<Resolution> cleanResList = new List<Resolution>();
        List<string> resolutionsList = new List<string>();
        int currResIndex = 0;

        for (int i = 0; i < resolutions.Length; i++)
        {
            Resolution res = resolutions[i];
            float aspect = (float) res.width / (float) res.height;
            // Only 16:9, 16:10 and 21:9 modes at 60 Hz are kept; the literals are those ratios as
            // computed in float, so exact equality works only for resolutions whose width/height
            // rounds to the same float (1920/1080 gives 1.7777778).
            if (aspect == 1.7777777910232544f || aspect == 1.600000023841858f || aspect == 2.333333253860474f)
            {
                if(res.refreshRate == 60)
                {
                    cleanResList.Add(resolutions[i]);
                }
            }
        }
        // The same size can appear several times in Screen.resolutions (e.g. for different
        // formats), so each "W x H" string is added only once, in first-seen order.
        for (int j = 0; j < cleanResList.Count; j++)
        {
            string pairRes = cleanResList[j].width + " x " + cleanResList[j].height;
            if (!resolutionsList.Contains(pairRes))
            {
                resolutionsList.Add(pairRes);
            }
        }
        // The strings are already three tokens, "1920", "x", "1080", so this keeps them unchanged.
        // It matters only for entries with more space-separated parts.
        resolutionsList = ResListTrimmingHZ(resolutionsList);

        if (resolutionsList.Contains(currentRes))
        {
            currResIndex = resolutionsList.IndexOf(currentRes);
        }
        else
        {
            // An unmatched or empty currentRes selects the last option. If no mode passed the
            // filter the list is empty, and the index becomes -1.
            currResIndex = resolutionsList.Count - 1;
        }

        resolutionDropdown.AddOptions(resolutionsList);
        resolutionDropdown.value = currResIndex;

        fillingResolutionDropdown = false;
    }

    /// <summary>
    /// Keeps the first three space-separated tokens, e.g. "1920 x 1080 @ 60Hz" becomes "1920 x
    /// 1080". A string with fewer than three tokens throws an IndexOutOfRangeException.
    /// </summary>
    private string ResListTrimmingHZ(string line)
    {
        string modifiedString = line;

        string[] split = modifiedString.Split(new char[] { ' ' });
        modifiedString = split[0] + " " + split[1] + " " + split[2];

        return modifiedString;
    }
    /// <summary>
    /// List version of the trim. It changes the list in place and returns the same list.
    /// </summary>
    private List<string> ResListTrimmingHZ(List<string> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            string[] split = list[i].Split(new char[] { ' ' });
            list[i] = split[0] + " " + split[1] + " " + split[2];
        }
        return list;
    }

    /// <summary>
    /// Applies the resolution picked in the dropdown, unless FillResolutionDropdown is changing the
    /// value from code.
    /// </summary>
    public void ResolutionDropdownOnValueChange()
    {
        if (!fillingResolutionDropdown)
        {
            // The caption shows the chosen option, e.g. "1920 x 1080". It is matched by substring
            // against each mode's ToString text.
            string desired = resolutionDropdown.captionText.text;

            Resolution[] resolutions = Screen.resolutions;

            Resolution newRes = new Resolution();
            bool found = false;

            // The loop does not stop at the first match, so the last matching mode in
            // Screen.resolutions wins, along with its refresh rate. If nothing matches, no
            // resolution is set and nothing is saved.
            for (int i = 0; i < resolutions.Length; i++)
            {
                if (resolutions[i].ToString().Contains(desired))
                {
                    newRes = resolutions[i];
                    found = true;
                }
            }

            if (found)
            {
                // Keeps the current fullscreen mode. The saved width and height string is what
                // Start uses to preselect the dropdown in windowed mode.
                Screen.SetResolution(newRes.width, newRes.height, Screen.fullScreenMode, newRes.refreshRate);
                PlayerPrefs.SetString("lastCurrentResolution", newRes.width + " x " + newRes.height);
            }
        }
    }

    /// <summary>
    /// Takes the dropdown itself as the event argument. Its index is both the language to load and
    /// the saved preference.
    /// </summary>
    public void LanguageDropdownOnValueChange(Dropdown dd)
    {
        int value = dd.value;

        LocalizationManager.instance.LoadLocalizedText(value);

        PlayerPrefs.SetInt("languagePref", value);
    }

    /// <summary>
    /// Parses the typed cap. Empty or non-numeric text, such as the "-" shown for uncapped, throws,
    /// and the handler then uses -1 (uncapped). "144" gives 144, and a typed negative like "-5"
    /// parses and is applied as is.
    /// </summary>
    public void FixFrameRateApplyButton()
    {
        int fr;
        
        try
        {
            fr = int.Parse(frameRateInputField.text);
        }
        catch
        {
            fr = -1;
            Debug.LogWarning("FrameRate Input Invalid, set to -1 (unlocked)");
        }

        PlayerPrefs.SetInt("FrameRateCap", fr);
        Application.targetFrameRate = fr;
            
    }
        
    /// <summary>
    /// Shows "-" and stores -1, the same value Start reads back as uncapped.
    /// </summary>
    public void FixFrameRateUnlockButton()
    {
        frameRateInputField.text = "-";

        PlayerPrefs.SetInt("FrameRateCap", -1);
        Application.targetFrameRate = -1;

    }

    //Random from Settings
    public void ShipFireSoundOnValueChanged()
    {
        // Lowercase strings, matching what Start compares against for this key.
        if (shipFireSound.isOn)
        {
            PlayerPrefs.SetString("shipFireSound", "true");
        }
        else
        {
            PlayerPrefs.SetString("shipFireSound", "false");
        }
    }
    /// <summary>
    /// Opens the Discord panel after closing any other panel, or closes it alone if it is already
    /// open.
    /// </summary>
    public void DiscordButton()
    {
        if (!panelDiscord.activeSelf)
        {
            DeactivateAllMenus();
            panelDiscord.SetActive(true);
        }
        else
        {
            panelDiscord.SetActive(false);
        }
    }
    /// <summary>
    /// Opens the URL passed in from the button's event in the system browser.
    /// </summary>
    public void OpenDiscord(string url)
    {
        Application.OpenURL(url);
    }
    /// <summary>
    /// Starts the full reset. The application quits at the end of it.
    /// </summary>
    public void ResetSaveFilesButton ()
    {
        StartCoroutine(ResetSaveFilesCorou());
    }
    /// <summary>
    /// Wipes progress everywhere it is kept: the Steam cloud copy, the local save file, Steam stats
    /// and all PlayerPrefs. It then waits one real-time second and quits.
    /// </summary>
    private IEnumerator ResetSaveFilesCorou()
    {
        SteamRemoteStorage.FileDelete(Global.saveFile);

        File.Delete(Global.saveFilePath);

        // With true, Steamworks also clears achievements, not just stats.
        SteamUserStats.ResetAllStats(true);

        PlayerPrefs.DeleteAll();

        // Real time is used so the wait is unaffected by Time.timeScale.
        yield return new WaitForSecondsRealtime(1f);
        Application.Quit();
    }

    /// <summary>
    /// Shows the Easy list. Official mode switches to the prebuilt panel, while community mode
    /// reuses one shared panel and asks SongsArray to fill it for this difficulty. The title colour
    /// uses difficultyColors index 0.
    /// </summary>
    public void EasySongsButton()
    {
        if (loadingOfficialLevels)
        {
            ActivateSongButtonPanel(ofiEasyButtonsPanel);
        }
        else
        {
            ActivateSongButtonPanel(communityButtonsPanel);
            songsArray.GenerateLevelButtons(LevelDifficulty._easy);
        }
        tabTitle.text = LocalizationManager.instance.GetLocalizedValue("difficulty_easy");
        tabTitle.color = songsArray.difficultyColors[0];
        ResetScrollers();
    }
    /// <summary>
    /// Same as the Easy tab with the medium panel, medium level generation and difficultyColors
    /// index 1.
    /// </summary>
    public void MediumSongsButton()
    {
        if (loadingOfficialLevels)
        {
            ActivateSongButtonPanel(ofiMediumButtonsPanel);
        }
        else
        {
            ActivateSongButtonPanel(communityButtonsPanel);
            songsArray.GenerateLevelButtons(LevelDifficulty._medium);
        }
        tabTitle.text = LocalizationManager.instance.GetLocalizedValue("difficulty_medium");
        tabTitle.color = songsArray.difficultyColors[1];
        ResetScrollers();
    }
    /// <summary>
    /// Same as the Easy tab with the hard panel, hard level generation and difficultyColors index
    /// 2.
    /// </summary>
    public void HardSongsButton()
    {
        if (loadingOfficialLevels)
        {
            ActivateSongButtonPanel(ofiHardButtonsPanel);
        }
        else
        {
            ActivateSongButtonPanel(communityButtonsPanel);
            songsArray.GenerateLevelButtons(LevelDifficulty._hard); 
        }
        tabTitle.text = LocalizationManager.instance.GetLocalizedValue("difficulty_hard");
        tabTitle.color = songsArray.difficultyColors[2];
        ResetScrollers();
    }

    /// <summary>
    /// Hides every list and tab marker, resets the official buttons to invisible, then shows one
    /// panel. For an official panel it also runs each button's DependencyCheck, plays staggered
    /// Enter animations, records activeTab and lights its marker.
    /// </summary>
    private void ActivateSongButtonPanel(GameObject toActivate)
    {
        ofiEasyButtonsPanel.SetActive(false);
        ofiMediumButtonsPanel.SetActive(false);
        ofiHardButtonsPanel.SetActive(false);
        communityButtonsPanel.SetActive(false);

        // Alpha is zeroed before the Enter animations start, so buttons are hidden until their
        // turn in the stagger.
        AnimResetSongButtons();

        easySelect.SetActive(false);
        mediumSelect.SetActive(false);
        hardSelect.SetActive(false);

        toActivate.SetActive(true);
        // Stays null for the community panel. That case skips the selection loop, leaves activeTab
        // at its last value and shows no tab marker.
        Button[] navAnchor = null;
        if (toActivate == ofiEasyButtonsPanel)
        {
            navAnchor = ofiEasyButtonsSel;
            foreach (SongButtonOfficial sbo in ofiEasyButtons) { sbo.DependencyCheck(); }
            StartCoroutine(AnimSongButtons(ofiEasyButtons, "Enter"));
            activeTab = "Easy";
            easySelect.SetActive(true);
        }
        else if (toActivate == ofiMediumButtonsPanel)
        {
            navAnchor = ofiMediumButtonsSel;
            foreach (SongButtonOfficial sbo in ofiMediumButtons) { sbo.DependencyCheck(); }
            StartCoroutine(AnimSongButtons(ofiMediumButtons, "Enter"));
            activeTab = "Medium";
            mediumSelect.SetActive(true);
        }
        else if (toActivate == ofiHardButtonsPanel)
        {
            navAnchor = ofiHardButtonsSel;
            foreach (SongButtonOfficial sbo in ofiHardButtons) { sbo.DependencyCheck(); }
            StartCoroutine(AnimSongButtons(ofiHardButtons, "Enter"));
            activeTab = "Hard";
            hardSelect.SetActive(true);
        }
        // Focuses the first interactable button in hierarchy order. If none is interactable,
        // nothing is selected.
        if (toActivate != communityButtonsPanel)
        {
            for (int i = 0; i < navAnchor.Length; i++)
            {
                if (navAnchor[i].interactable)
                {
                    navAnchor[i].Select();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Sets every official song button's CanvasGroup alpha to 0 in all three difficulties. Each
    /// button needs a CanvasGroup.
    /// </summary>
    private void AnimResetSongButtons()
    {
        foreach(SongButtonOfficial sbo in ofiEasyButtons)
        {
            sbo.GetComponent<CanvasGroup>().alpha = 0;
        }
        foreach (SongButtonOfficial sbo in ofiMediumButtons)
        {
            sbo.GetComponent<CanvasGroup>().alpha = 0;
        }
        foreach (SongButtonOfficial sbo in ofiHardButtons)
        {
            sbo.GetComponent<CanvasGroup>().alpha = 0;
        }
    }

    /// <summary>
    /// Fires the trigger on each button in order, 0.05 s apart. For example, 10 buttons take about
    /// 0.45 s until the last one starts.
    /// </summary>
    IEnumerator AnimSongButtons(SongButtonOfficial[] group, string trigger)
    {
        foreach(SongButtonOfficial item in group)
        {
            item.GetComponent<Animator>().SetTrigger(trigger);
            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Handles a click on a community level: it loads its details and preview, then picks the
    /// details panel animation.
    /// </summary>
    public void ButtonCommunity(Level level)
    {
        // The details coroutine runs synchronously up to its first yield, so by the next line the
        // unlocked panel has already been activated.
        LoadLevelDetails(level, null);
        //levelDetails mini animation
        if (!levelDetailsUnlockedPanel.activeSelf)//is off
        {
            //animation popup
            levelDetailsPanel.GetComponent<Animator>().SetTrigger("Enter");
        }
        else //already on
        {
            //short animation
            levelDetailsPanel.GetComponent<Animator>().SetTrigger("ChangeInfo");
        }
    }

    /// <summary>
    /// An unlocked official button shows its level details, using the cached Level or importing one
    /// from the button's text asset. A locked one shows the locked panel with the number of stars
    /// still missing.
    /// </summary>
    public void ButtonOfficial (SongButtonOfficial sbo)
    {
        if (sbo.unlocked)
        {
            if(sbo.level != null)
            {
                LoadLevelDetails(sbo.level, sbo.song);
            }
            else
            {
                // The imported level gets the official type so LoadLevelDetailsCorou reads its
                // best score from the official hash table.
                Level outLevel = LevelLogic.ImportLevel(sbo.levelTxt.name, sbo.levelTxt);
                outLevel.type = LevelType._official;
                LoadLevelDetails(outLevel, sbo.song);
            }
        }
        else
        {
            if (!levelDetailsPanel.activeSelf)
            {
                levelDetailsPanel.SetActive(true);
                levelDetailsPanel.GetComponent<Animator>().SetTrigger("Enter");
            }
            else
            {
                levelDetailsPanel.GetComponent<Animator>().SetTrigger("ChangeInfo");
            }
            levelDetailsLockedPanel.SetActive(true);
            levelDetailsUnlockedPanel.SetActive(false);
            // For example, 40 stars to unlock with 25 earned shows "15 Additional Stars Needed".
            // The text is not localized.
            levelDetailsLockedStarsNeeded.text = (sbo.starsToUnlock - Global.currentSaveData.stars) + " Additional Stars Needed";
        }
    }

    /// <summary>
    /// Wrapper so UI code can start the details load without handling the coroutine itself.
    /// </summary>
    void LoadLevelDetails(Level level, AudioClip song)
    {
        StartCoroutine(LoadLevelDetailsCorou(level, song));
    }

    /// <summary>
    /// Makes the level the current selection, fills the details panel from it and the save data,
    /// then plays its song. A song passed in plays at once, otherwise the file is loaded from disk
    /// first.
    /// </summary>
    IEnumerator LoadLevelDetailsCorou(Level level, AudioClip song)
    {
        //SELECTED LEVEL:
        SongsArray.currentLevel = level;

        // Enter plays when the details panel opens, ChangeInfo when it is already showing another
        // level.
        if (!levelDetailsPanel.activeSelf)
        {
            levelDetailsPanel.SetActive(true);
            levelDetailsPanel.GetComponent<Animator>().SetTrigger("Enter");
        }
        else
        {
            levelDetailsPanel.GetComponent<Animator>().SetTrigger("ChangeInfo");
        }

        levelDetailsLockedPanel.SetActive(false);
        levelDetailsUnlockedPanel.SetActive(true);

        //the color
        if (level.difficulty == LevelDifficulty._easy)
        {
            // The name/author band takes the difficulty colour at index 0, 1 or 2. Any other
            // difficulty keeps the previous colour.
            levelDetailsNameAuthorPanel.color = songsArray.difficultyColors[0];
            levelDetailsNameAuthorLines.color = songsArray.difficultyColors[0];
        }
        else if (level.difficulty == LevelDifficulty._medium)
        {
            levelDetailsNameAuthorPanel.color = songsArray.difficultyColors[1];
            levelDetailsNameAuthorLines.color = songsArray.difficultyColors[1];
        }
        else if (level.difficulty == LevelDifficulty._hard)
        {
            levelDetailsNameAuthorPanel.color = songsArray.difficultyColors[2];
            levelDetailsNameAuthorLines.color = songsArray.difficultyColors[2];
        }

        //the texts
        levelDetailsLevelName.text = level.title;
        levelDetailsLevelAuthor.text = level.author;
        levelDetailsSongName.text = level.songName;
        levelDetailsSongArtist.text = level.songArtist;
        levelDetailsSongLength.text = level.songDuration;

        //the stars
        int levelStars = 0;

        // The best score is looked up by level hash in the official or community table. A missing
        // hash shows 0 and no stars, and a level of any other type shows a shrug and no stars.
        if (level.type == LevelType._official)
        {
            if (Global.currentSaveData.ofiHashTable.Contains(level.hash))
            {
                // The table stores raw points. ScoreManager converts them to 0 to 3 stars, and the
                // value is cast to int because the table is untyped.
                levelStars = ScoreManager.PointsToStars((int)Global.currentSaveData.ofiHashTable[level.hash]);
                int points = (int)Global.currentSaveData.ofiHashTable[level.hash];

                // "N0" adds group separators and no decimals, e.g. 123456 shows "123,456" under an
                // English culture.
                levelDetailsBestScore.text = points.ToString("N0");
            }
            else
            {
                levelDetailsBestScore.text = "0";
            }
        }
        else if (level.type == LevelType._community)
        {
            if (Global.currentSaveData.comHashTable.Contains(level.hash))
            {
                levelStars = ScoreManager.PointsToStars((int)Global.currentSaveData.comHashTable[level.hash]);
                int points = (int)Global.currentSaveData.comHashTable[level.hash];

                levelDetailsBestScore.text = points.ToString("N0");
            }
            else
            {
                levelDetailsBestScore.text = "0";
            }
        }
        else
        {
            levelStars = 0;
            levelDetailsBestScore.text = "¯\\_(ツ)_/¯";
        }

        // One to three stars light that many icons from the left. Any other value, including 0,
        // leaves all three unlit.
        if (levelStars == 1)
        {
            levelDetailsStars[0].color = levelDetailsStarsLit;
            levelDetailsStars[1].color = levelDetailsStarsUnlit;
            levelDetailsStars[2].color = levelDetailsStarsUnlit;

        }
        else if (levelStars == 2)
        {
            levelDetailsStars[0].color = levelDetailsStarsLit;
            levelDetailsStars[1].color = levelDetailsStarsLit;
            levelDetailsStars[2].color = levelDetailsStarsUnlit;

        }
        else if (levelStars == 3)
        {
            levelDetailsStars[0].color = levelDetailsStarsLit;
            levelDetailsStars[1].color = levelDetailsStarsLit;
            levelDetailsStars[2].color = levelDetailsStarsLit;

        }
        else
        {
            levelDetailsStars[0].color = levelDetailsStarsUnlit;
            levelDetailsStars[1].color = levelDetailsStarsUnlit;
            levelDetailsStars[2].color = levelDetailsStarsUnlit;

        }

        //load the song
        if(song == null)
        {
            string path = Global.musicPath + level.songFile;
            string url = string.Format("file://{0}", path);
            UnityWebRequest www = null;
            if (level.songFile.Contains(".ogg"))
            {
                www = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.OGGVORBIS);
            }
            else if (level.songFile.Contains(".wav"))
            {
                www = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.WAV);
            }
            else if (level.songFile.Contains(".mp3"))
            {
                www = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.MPEG);
            }

            // A file name with no .ogg, .wav or .mp3 in it has no request, and no preview.
            if (www == null) { yield break; }
            // Yields until the load completes. The user may select another level meanwhile, which
            // changes SongsArray.currentLevel.
            yield return www.SendWebRequest();

            // Only network-level errors are reported. In that case nothing plays, and the request
            // is still disposed below.
            if (www.isNetworkError)
            {
                Debug.LogWarning(www.error);
            }
            else
            {
                // The decoded clip is stored on the Level so a later selection of the same level
                // can reuse it.
                AudioClip clip = DownloadHandlerAudioClip.GetContent(www);
                // The clip is this level's; it plays only while the level is still the one
                // selected.
                level.song = clip;

                BufferedSong toPlay;
                toPlay.song = clip;
                toPlay.songBPM = level.songBPM;
                // The offset is beat delay times 1000 plus the beat offset, e.g. a delay of 2 and
                // an offset of 150 give 2150.
                toPlay.songOffset = ((level.songBeatDelay * 1000) + level.songBeatOffset);

                if (SongsArray.currentLevel == level) { nowPlaying.Play(toPlay); }
            }
            // Frees the request's native resources once the clip has been taken.
            www.Dispose();
        }
        else
        {
            // A preloaded clip is attached to the current level and played at once with the same
            // BPM and offset rules.
            SongsArray.currentLevel.song = song;

            BufferedSong toPlay;
            toPlay.song = song;
            toPlay.songBPM = level.songBPM;
            toPlay.songOffset = ((level.songBeatDelay * 1000) + level.songBeatOffset);

            nowPlaying.Play(toPlay);
        }
    }

    /// <summary>
    /// Starts the selected level with the chosen aircraft. SongsArray.currentLevel must already be
    /// set by a details load.
    /// </summary>
    public void ButtonPlayLevel()
    {
        // The aircraft index is stored on the level before the transition so the game scene knows
        // which ship to spawn.
        SongsArray.currentLevel.ship = aircraft;
        TransitionManager.Instance.Transition("GameScene");

        SteamFriends.SetRichPresence("steam_display", "#Status_Playing");

        // Every Selectable is disabled so no further menu input can act during the scene
        // transition.
        Selectable[] selectables = FindObjectsOfType<Selectable>();
        foreach (Selectable sel in selectables)
        {
            sel.interactable = false;
        }
    }
}
