/*
 * Drives the level editor scene. It loads a level text file and a song from the local levels and
 * music folders, asks for BPM, delay and offset, and then builds two matching tick tracks, a row
 * of UI buttons and a row of 3D markers, with one tick per beat after the delay. Edits go into
 * pulseDic, keyed by tick number, and each change is pushed back to both tracks and the lane
 * preview through ReloadTick. The usual order is new or loaded level, loaded song, Sync, then song
 * details Continue; the tick tracks are built on Continue, or in Start when returning from a test
 * play. Saving, quick saving, setting details and test play rebuild level.pulseList from pulseDic,
 * sorted by tick. Modal prompts are coroutines that poll shared fields (confirmationVariable,
 * levelPath, songPath) which button handlers set.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using System.Linq;
using System.IO;

using UnityEngine;
using System;


public class LevelEditorManager : MonoBehaviour
{

    [Header("Variables")]
    [SerializeField] float trackerShipsScale;
    /// <summary>
    /// Smoothing divisor for sliderVal in FixedUpdate. Each step closes 1/tackerInertia of the gap
    /// to the slider, so 1 jumps straight there and 4 leaves 75% of the gap after one step.
    /// </summary>
    [SerializeField] float tackerInertia;
    /// <summary>
    /// World units per second of song are 10 times this value, so the default 2 gives 20 units per
    /// second. GenerateSongTicksPhysic derives the spacing per beat from it.
    /// </summary>
    [SerializeField] decimal tackerSpacingBetweenTicksMultiplier = 2m;
    /// <summary>
    /// Multiplied by the BPM and taken off the track length, so at the end of the slider the last
    /// tick lands inside the active window. At 120 BPM and 0.34 that is 40.8 units.
    /// </summary>
    [Range(0.3f, 0.4f)] [SerializeField] float trackerOffsetCorrection = 0.34f;
    /// <summary>
    /// Count of spacer tiles added with the delay spacers before the first tick button. The bottom
    /// value adds spacers after the last tick and also shifts the index that OnSliderValueChange
    /// measures for the scroll limit.
    /// </summary>
    [SerializeField] int trackerTopTickUIPadding;
    [SerializeField] int trackerBottomTickUIPadding;
    /// <summary>
    /// Extra gap in world units before the first 3D tick. It is also where the spawner sits at
    /// slider 0, at x = -25.
    /// </summary>
    private float trackerTopPadding = 25;

    [Header("Dependencias")]
    [SerializeField] Transform tickPhysicSpawner;
    [SerializeField] Transform tickUIPrefab;
    [SerializeField] Transform tickUIPrefabLight;
    [SerializeField] Transform tickUIDelayPrefab;
    [SerializeField] Transform tickPhysicPrefab;
    [SerializeField] MetronomePro_Player metronome_Player;
    [SerializeField] MetronomePro metronome;

    [Header("Editor")]
    [SerializeField] GameObject playButton;
    [SerializeField] GameObject pauseButton;
    [SerializeField] Slider slider;
    [SerializeField] Text songTimeText;
    [SerializeField] Transform tickContainer;
    [SerializeField] Text editorTickNumberText;
    /// <summary>
    /// Per-lane images of the large preview of the selected tick, indexed by lane minus 1.
    /// </summary>
    [SerializeField] Image[] editorTickImages;
    /// <summary>
    /// One sprite per enemy type. Index 0 is the sprite a lane shows when it has no enemy.
    /// </summary>
    [SerializeField] Sprite[] enemyTypeImages;
    [SerializeField] GameObject[] enemyTypeSelectors;
    /// <summary>
    /// Normal colors for tick buttons: index 0 outside the active window, 1 inside it, and 2 for
    /// the selected tick.
    /// </summary>
    [SerializeField] Color[] tickUIColors;
    /// <summary>
    /// One ColorBlock reused for every button, with only normalColor changed per use. As a struct,
    /// it is copied on each assignment to Button.colors.
    /// </summary>
    private ColorBlock tickUIColorBlock = new ColorBlock();
    [SerializeField] Transform[] enemyTypePrefabs;
    [SerializeField] GameObject[] allEditorUI;

    private int editorSelectedEnemyType = 0;
    private int editorSelectedTickNumber = 0;
    /// <summary>
    /// The pulse at the selected tick, or null. ReloadEditorImages refreshes it from pulseDic, and
    /// the reload steps draw it.
    /// </summary>
    private Pulse editorSelectedPulse = null;




    [Header("Top Left Buttons")]
    [SerializeField] GameObject topLeftPanel;
    [SerializeField] Button newLevelButton;
    [SerializeField] GameObject newLevelButton_selector;
    [SerializeField] Button loadLevelButton;
    [SerializeField] GameObject loadLevelButton_selector;
    [SerializeField] Text loadLevelPathText;
    [SerializeField] Button loadSongButton;
    [SerializeField] GameObject loadSongButton_selector;
    [SerializeField] Text loadSongPathText;
    [SerializeField] Button syncButton;
    [SerializeField] Button tryLevelButton;
    [SerializeField] Button quickSaveButton;
    [SerializeField] Button setDetailsButton;


    [Header("Top Right Buttons")]
    [SerializeField] GameObject cornerPanel;
    [SerializeField] Slider masterSlider;
    [SerializeField] Slider musicSlider;
    [SerializeField] Slider effectsSlider;
    [SerializeField] GameObject volumesPanel;

    [SerializeField] Text checkStuffAdviceText;
    [SerializeField] Text checkStuffQuestionText;
    [SerializeField] GameObject checkStuffPanel;
    [SerializeField] Button checkStuffYesButton;
    [SerializeField] Button checkStuffNoButton;
    private ConfirmAnswers confirmAnswers;
    public CheckButtons checkStuffYesDel;
    public CheckButtons checkStuffNoDel;

    public delegate void CheckButtons();

    /// <summary>
    /// Default marks a prompt that has no answer yet; Confirmation keeps waiting while it holds.
    /// </summary>
    public enum ConfirmAnswers
    {
        Yes,
        No,
        Default
    }

    [SerializeField] GameObject tutorialPanel;


    [Header("Song Details")]

    [SerializeField] GameObject songDetailsMenu;
    [SerializeField] InputField BPMInput;
    [SerializeField] InputField beatDelayInput;
    [SerializeField] InputField beatOffsetInput;
    [SerializeField] Button SongDetailsContinue;
    [SerializeField] Text metronomeImg;
    [SerializeField] Text tapButtonText;
    [SerializeField] Toggle skipDelayToggle;



    [Header("Level Details")]

    [SerializeField] GameObject levelDetailsMenu;
    [SerializeField] InputField levelDetailTitleInput;
    [SerializeField] InputField levelDetailAuthorInput;
    [SerializeField] Text levelDetailSongFileName;
    [SerializeField] InputField levelDetailSongNameInput;
    [SerializeField] InputField levelDetailArtistInput;
    [SerializeField] Text levelDetailDuration;
    [SerializeField] Text levelDetailBPMInput;
    [SerializeField] Text levelDetailDelayInput;
    [SerializeField] Text levelDetailOffsetInput;
    [SerializeField] Dropdown levelDetailDifficultyInput;
    [SerializeField] Slider levelDetailCaveSpeedSlider;
    [SerializeField] Text levelDetailCaveSpeedDescription;
    [SerializeField] Text levelDetailCaveSpeedNumber;
    [SerializeField] Text levelDetailCaveTypesButtonText;
    [SerializeField] Text levelDetailCaveParticlesButtonText;
    [SerializeField] Button levelDetailBack;
    [SerializeField] Button levelDetailSave;

    [SerializeField] GameObject levelDetailCaveTypesMenu;
    [SerializeField] GameObject levelDetailCaveParticlesMenu;
    [SerializeField] GameObject levelDetailSubPanelsCloserButton;
    [SerializeField] Toggle[] levelDetailCaveTypes;
    [SerializeField] Toggle[] levelDetailCaveParticles;


    [Header("Open Files Menu")]

    [SerializeField] GameObject openFilePanel;
    [SerializeField] Text openFileDescription;
    [SerializeField] Transform OpenFileButtonContainer;
    [SerializeField] GameObject openFileButtonPrefab;

    private List<GameObject> openFileButtonsList = new List<GameObject>();
    /// <summary>
    /// Chooses which folder SearchFileInfos lists and which extensions it keeps.
    /// </summary>
    public enum Sercheables
    {
        Levels,
        Songs
    }




    [Header("Save Files Menu")]

    [SerializeField] GameObject saveFilePanel;
    [SerializeField] InputField saveAsInput;
    [SerializeField] Button saveAsButton;
    [SerializeField] Transform saveAsButtonContainer;
    [SerializeField] GameObject saveFileButtonPrefab;

    [SerializeField] Transform saveOutcomeContainer;
    [SerializeField] GameObject saveOutcomePrefab;
    private Text saveOutcomeText;

    private List<GameObject> saveFileButtonsList = new List<GameObject>();




    [Header("Level and Lists")]
    [SerializeField] Level level;
    /// <summary>
    /// Snapshot of the text details, taken by SaveLevelDetailsIntoLevel before it applies the
    /// inputs. Tab in Update writes these values back into the field being left.
    /// </summary>
    private Level levelLast = new Level();

    /// <summary>
    /// Keyed by tick number from 0, with one entry per tick. These collections are static and are
    /// cleared before each rebuild.
    /// </summary>
    public static Dictionary<int, Transform> tickUIPrefabDic = new Dictionary<int, Transform>();
    /// <summary>
    /// The 3D tick markers whose world x currently lies in [-50, 0], kept up to date by
    /// UpdateTickPhysicSpawnerPosition.
    /// </summary>
    public static List<Transform> tickPhysicActiveList = new List<Transform>();
    public static Dictionary<int, Transform> tickPhysicPrefabDic = new Dictionary<int, Transform>();



    /// <summary>
    /// Clipboard for Ctrl+C and Ctrl+V. It starts as an empty pulse, so pasting before any copy
    /// inserts a pulse with no enemies; the save paths drop it because they keep only pulses with
    /// entries.
    /// </summary>
    private Pulse copyPastePulse = new Pulse(0, new List<Vector2>());



    private float trackerBottomPadding;

    private Color metronomeImgOriginalColor;
    private AudioSource ass;
    private AudioSource assMetronome;

    /// <summary>
    /// Scroll limit of the tick button row, computed lazily; 0 means not yet computed. ButtonSync
    /// resets it to 0, so the next slider or scroll event measures it again.
    /// </summary>
    private float maxTickContainerXPos;
    /// <summary>
    /// Smoothed copy of slider.value that drives the 3D track, so the track trails the slider
    /// instead of jumping.
    /// </summary>
    private float sliderVal;

    /// <summary>
    /// Both paths act as signals for OpenFilePanel. They are null or empty while waiting, "error"
    /// when the panel was closed or the other kind of file was picked, and otherwise a full file
    /// path.
    /// </summary>
    private string levelPath;
    private string songPath;
    private bool editorIsActive = false;
    private bool control = false;

    private EventSystem eventSystem;
    private bool followSelectedTick;



    /// <summary>
    /// Seconds since the last keyboard tick step, compared against tope in Update.
    /// </summary>
    private float counter;

    /// <summary>
    /// The level's enemies while editing, keyed by spawn tick. level.pulseList is rebuilt from it
    /// on save, on set details and on test play.
    /// </summary>
    private Dictionary<int, Pulse> pulseDic = new Dictionary<int, Pulse>();





    private decimal trackerDistPerSec;
    private decimal trackerDistPerBeat;
    private float trackerLength;
    /// <summary>
    /// World length of beat delay plus offset, placed before tick 0 on the 3D track.
    /// </summary>
    private decimal trackerDelayLength;



    /// <summary>
    /// Set by ButtonConfirmationYes or ButtonConfirmationNo while Confirmation waits. Callers read
    /// it after the wait and put it back to Default.
    /// </summary>
    private ConfirmAnswers confirmationVariable = new ConfirmAnswers();

    /// <summary>
    /// Tap tempo reset state: seconds since the last tap, the flag that a tap happened, and the
    /// idle time after which the tapped BPM is cleared.
    /// </summary>
    float resetCounter = 0;
    bool programReset = false;
    float time2Wait4Reset;

    /// <summary>
    /// True while FillLevelDetailsPanel writes the fields, so that LevelDetailsInputOnValueChanged
    /// ignores the change callbacks those writes fire.
    /// </summary>
    bool levelDetailsEditing = false;
    /// <summary>
    /// Guards the cave type toggles while code changes them, so that
    /// LevelDetailsInputCaveTypesOnValueChanged does not treat those changes as picks.
    /// </summary>
    bool caveTypeTogglesEditing = false;

    /// <summary>
    /// Shows the cursor and builds a blank level, using -1 as the unset value for BPM, delay and
    /// offset. It hides every panel and prepares the shared tick color block from tickUIColors.
    /// </summary>
    private void Start()
    {
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        Time.timeScale = 1;
        playButton.SetActive(true);
        pauseButton.SetActive(false);
        followSelectedTick = false;
        eventSystem = EventSystem.current;

        ass = GetComponent<AudioSource>();
        assMetronome = metronome_Player.GetComponentInParent<AudioSource>();
        metronomeImgOriginalColor = metronomeImg.color;
        SycnVolumeSliders();

        level = new Level();
        level.difficulty = LevelDifficulty._default;
        level.type = LevelType._community;
        level.songBPM = -1;
        level.songBeatDelay = -1;
        level.songBeatOffset = -1;

        setDetailsButton.gameObject.SetActive(false);
        tryLevelButton.gameObject.SetActive(false);
        quickSaveButton.gameObject.SetActive(false);

        checkStuffPanel.SetActive(false);
        volumesPanel.SetActive(false);

        EditorSetActive(false);
        SongDetailsSetActive(false);
        LevelDetailSetActive(false);
        OpenFilePanelSetActive(false);
        saveFilePanel.SetActive(false);

        editorTickNumberText.color = tickUIColors[2];

        tickUIColorBlock.normalColor = tickUIColors[0];
        tickUIColorBlock.highlightedColor = new Color(0, 0.75f, 1, 0.6f);
        tickUIColorBlock.pressedColor = new Color(1, 0.55f, 0, 0.3f);
        tickUIColorBlock.disabledColor = Color.grey;
        tickUIColorBlock.colorMultiplier = 1;
        tickUIColorBlock.fadeDuration = 0.05f;



        // Return from a test play. ButtonTryLevel leaves the level in this static slot with type
        // _levelEditor. The slot is cleared so it is used once, and the editing view is rebuilt
        // with the same steps as ButtonSongDetailsContinue.
        if (SongsArray.currentLevel != null && SongsArray.currentLevel.type == LevelType._levelEditor)
        {
            level = SongsArray.currentLevel;
            ass.clip = SongsArray.currentLevel.song;

            SongsArray.currentLevel = null;

            LevelDetailSetActive(false);
            newLevelButton.interactable = false;
            loadLevelButton.interactable = false;
            loadSongButton.interactable = false;
            syncButton.interactable = false;

            // When the list holds two pulses for one tick, pulseDic keeps the first.
            if (level.pulseList.Count > 0 && pulseDic.Count <= 0)
            {
                foreach (Pulse p in level.pulseList)
                {
                    if (!pulseDic.ContainsKey(p.spawnTick))
                    {
                        pulseDic.Add(p.spawnTick, p);
                    }
                }
            }


            loadLevelButton.transform.parent.gameObject.SetActive(false);
            loadSongButton.transform.parent.gameObject.SetActive(false);
            syncButton.gameObject.SetActive(false);


            tryLevelButton.gameObject.SetActive(true);
            quickSaveButton.gameObject.SetActive(true);
            setDetailsButton.gameObject.SetActive(true);


            // The UI ticks must exist first, because GenerateSongTicksPhysic builds one marker per
            // entry of tickUIPrefabDic.
            GenerateSongTicksUI(true);
            GenerateSongTicksPhysic(true);

            SongDetailsSetActive(false);
            EditorSetActive(true);
            TopLeftButtonsSetActive(true);

            TickUIListener(0);
        }

        NotificationManager.Instance.Notify(NotifColors._orange, NotifSprites._bookInterrogation, "Click the help button on the top-tight corner for a quick tutorial!", 6, 2);
    }

    /// <summary>
    /// Polls input each frame. The HorizontalKeyboard axis moves the selected tick with key repeat,
    /// Space toggles playback or taps tempo, Ctrl+C and Ctrl+V copy and paste a pulse, Delete or
    /// Backspace clears the selected tick, and Tab moves focus between fields.
    /// </summary>
    private void Update()
    {
        // While playing, the slider follows the song as a fraction from 0 to 1; for a 200 s clip
        // at 50 s it is 0.25.
        if (ass.isPlaying && editorIsActive)
        {
            slider.value = ass.time / ass.clip.length;
        }

        if (Input.GetAxis("HorizontalKeyboard") != 0 && tickContainer.gameObject.activeInHierarchy )
        {
            // Stepping while paused turns on auto-scrolling toward the selected tick in
            // FixedUpdate.
            if (!ass.isPlaying)
            {
                followSelectedTick = true;
            }
            

            // Key repeat with acceleration. The first step happens at once because tope starts at
            // maxTope, and each step then shrinks tope by decay down to minTope. Holding the key
            // gives gaps of 0.35, 0.2 and 0.05 s, then 0.04 s from then on; letting go resets tope
            // to 0.5.
            if (counter > tope || tope >= maxTope)
            {
                counter = 0f;
                tope -= decay;
                if (tope <= minTope)
                {
                    tope = minTope;
                }

                // Steps stop at tick 0 and at the last tick.
                if (Input.GetAxis("HorizontalKeyboard") > 0 && editorSelectedTickNumber < tickUIPrefabDic.Count-1)
                {
                    TickUIListener(editorSelectedTickNumber + 1);
                }
                else if (Input.GetAxis("HorizontalKeyboard") < 0 && editorSelectedTickNumber > 0)
                {
                    TickUIListener(editorSelectedTickNumber - 1);
                }
            }

            counter += Time.deltaTime;
        }
        else
        {
            tope = maxTope;
        }


        // Space drives playback while the timeline slider is shown, and taps tempo while the tap
        // button of the song details panel is shown.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            followSelectedTick = false;

            if (slider.gameObject.activeInHierarchy)
            {
                if (ass.isPlaying)
                    ButtonPause();
                else ButtonPlay();
            }

            if (tapButtonText.gameObject.activeInHierarchy && tapButtonText.gameObject.activeSelf)
            {
                ButtonTapMeter();
            }
        }
        
        if (Input.GetKeyDown(KeyCode.C))
        {
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                if (tickContainer.gameObject.activeInHierarchy)
                {
                    CopyPulse();
                }
            }
        }
        if (Input.GetKeyDown(KeyCode.V))
        {
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                if (tickContainer.gameObject.activeInHierarchy)
                {
                    PastePulse();
                }
            }
        }

        // Deleting is skipped while an InputField has focus, so Backspace still edits text there.
        if (Input.GetKeyDown(KeyCode.Delete) || Input.GetKeyDown(KeyCode.Backspace))
        {
            GameObject go = eventSystem.currentSelectedGameObject;

            InputField inputField = null;

            if(go != null)
            {
                inputField = go.GetComponent<InputField>();
            }

            if(inputField == null)
            {
                pulseDic.Remove(editorSelectedTickNumber);
                ReloadTick(editorSelectedTickNumber);
            }
        }

        // Tab moves focus to the selectable on the right, or else to the one below. An InputField
        // target gets a synthetic click so that it starts editing. Any exception, such as when
        // nothing is selected, is caught and logged.
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            Debug.Log("tab dao");
            try
            {
                Selectable selectable = eventSystem.currentSelectedGameObject.GetComponent<Selectable>();

                Selectable selectableDown = selectable.FindSelectableOnDown();
                Selectable selectableRight = selectable.FindSelectableOnRight();

                InputField inputFieldSelectable = selectable.GetComponent<InputField>();
                InputField inputField = null;

                if (selectableRight != null)
                {
                    inputField = selectableRight.GetComponent<InputField>();
                    if (inputField != null)
                    {
                        inputField.OnPointerClick(new PointerEventData(eventSystem));
                    }

                    eventSystem.SetSelectedGameObject(selectableRight.gameObject, new BaseEventData(eventSystem));

                }
                else if (selectableDown != null)
                {
                    inputField = selectableDown.GetComponent<InputField>();
                    if (inputField != null)
                    {
                        inputField.OnPointerClick(new PointerEventData(eventSystem));
                    }

                    eventSystem.SetSelectedGameObject(selectableDown.gameObject, new BaseEventData(eventSystem));
                }
                

                // Leaving one of the four level text fields rewrites it with the value levelLast
                // holds.
                if(inputFieldSelectable != null)
                {
                    if (inputFieldSelectable == levelDetailTitleInput)
                    {
                        levelDetailTitleInput.text = levelLast.title;
                    }
                    else if (inputFieldSelectable == levelDetailAuthorInput)
                    {
                        levelDetailAuthorInput.text = levelLast.author;
                    }
                    else if (inputFieldSelectable == levelDetailSongNameInput)
                    {
                        levelDetailSongNameInput.text = levelLast.songName;
                    }
                    else if (inputFieldSelectable == levelDetailArtistInput)
                    {
                        levelDetailArtistInput.text = levelLast.songArtist;
                    }
                }
                
            }
            catch { Debug.LogWarning("Tab Exception"); }
        }
    }

    /// <summary>
    /// While editing, advances the smoothed slider value, moves the 3D track each physics step and
    /// shows the position as m:ss. For a 200 s clip at slider 0.5, 100 s shows as 1:40.
    /// </summary>
    private void FixedUpdate()
    {
        if (editorIsActive)
        {
            sliderVal += (slider.value - sliderVal) / tackerInertia;
            UpdateTickPhysicSpawnerPosition();

            int minutes = Mathf.FloorToInt(slider.value * ass.clip.length / 60);
            int seconds = Mathf.FloorToInt(slider.value * ass.clip.length - minutes * 60);
            songTimeText.text = string.Format("{0:0}:{1:00}", minutes, seconds);
        }

        float songTimeTextPos = songTimeText.transform.position.x;

        // While following the selected tick, the slider is nudged each step when that tick's UI
        // button drifts past 70 units left of the time text, or left of x = 100. The nudge is
        // proportional to its x minus 500. At x = 900 the slider gains 0.0004 per step.
        if (tickUIPrefabDic.ContainsKey(editorSelectedTickNumber) && followSelectedTick)
        {

            if (tickUIPrefabDic[editorSelectedTickNumber].position.x > songTimeTextPos - 70)
            {
                slider.value += 0.000001f * (tickUIPrefabDic[editorSelectedTickNumber].position.x - 500);
            }
            else if (tickUIPrefabDic[editorSelectedTickNumber].position.x < 100)
            {
                slider.value += 0.000001f * (tickUIPrefabDic[editorSelectedTickNumber].position.x - 500);
            }
        }
    }

    /// <summary>
    /// Copies the pulse of the selected tick into the clipboard; a tick without a pulse does
    /// nothing.
    /// </summary>
    private void CopyPulse()
    {
        if (pulseDic.ContainsKey(editorSelectedTickNumber))
        {
            copyPastePulse = copyExistingPulse(editorSelectedPulse);
            ReloadTick(editorSelectedTickNumber);
        }
    }

    /// <summary>
    /// Makes a deep copy by copying each lane entry into a new list, so later edits to either pulse
    /// leave the other unchanged. The copy's spawnTick and name are the currently selected tick,
    /// not the source's, so a paste at tick 12 produces a pulse for tick 12.
    /// </summary>
    private Pulse copyExistingPulse(Pulse pulse)
    {
        Pulse pulseCopy = new Pulse(0, null);
        List<Vector2> vector2List = new List<Vector2>();

        foreach (Vector2 v in pulse.pptList)
        {
            vector2List.Add(new Vector2(v.x, v.y));
        }

        pulseCopy.spawnTick = editorSelectedTickNumber;
        pulseCopy.name = editorSelectedTickNumber.ToString();
        pulseCopy.pptList = vector2List;

        return pulseCopy;
    }

    /// <summary>
    /// Replaces any pulse at the selected tick with a fresh copy of the clipboard, so pasting twice
    /// gives two independent pulses.
    /// </summary>
    private void PastePulse()
    {
        if (copyPastePulse != null)
        {
            if (pulseDic.ContainsKey(editorSelectedTickNumber))
            {
                pulseDic.Remove(editorSelectedTickNumber);
            }

            pulseDic.Add(editorSelectedTickNumber, copyExistingPulse(copyPastePulse));
            ReloadTick(editorSelectedTickNumber);
        }
    }


    public void Exit()
    {

        TransitionManager.Instance.Transition("MainMenu");
    }

    public void Reload()
    {
        Scene current_scene = SceneManager.GetActiveScene();
        TransitionManager.Instance.Transition(current_scene.name);
    }

    /// <summary>
    /// ReloadEditorImages must run first. It reloads editorSelectedPulse from pulseDic, and the UI
    /// and 3D steps draw that value.
    /// </summary>
    private void ReloadTick(int tick)
    {
        ReloadEditorImages(tick);
        ReloadTickUI(tick);
        ReloadTickPhysic(tick);
    }

    private void TopLeftButtonsSetActive(bool active)
    {
        topLeftPanel.SetActive(active);
    }

    /// <summary>
    /// editorIsActive gates the slider sync in Update and the track movement in FixedUpdate.
    /// </summary>
    private void EditorSetActive(bool active)
    {
        

        foreach (GameObject UIElement in allEditorUI)
            UIElement.SetActive(active);

        editorIsActive = active;
    }

    private void SongDetailsSetActive(bool active)
    {
        songDetailsMenu.SetActive(active);
        metronome_Player.StopSong(); //esto lo necesito para cuando le doy al continue se pare la audio source
    }

    /// <summary>
    /// Opening the panel refills its fields from level. The cave type and particle sub-panels and
    /// their closer are hidden in both cases.
    /// </summary>
    private void LevelDetailSetActive(bool active)
    {
        if (active)
            StartCoroutine(FillLevelDetailsPanel());

        levelDetailsMenu.SetActive(active);
        levelDetailCaveParticlesMenu.SetActive(false);
        levelDetailCaveTypesMenu.SetActive(false);
        levelDetailSubPanelsCloserButton.SetActive(false);
    }

    /// <summary>
    /// Builds the button row: spacers for the delay and top padding, one button per beat after the
    /// delay, then the bottom spacers. With 120 BPM, a 2 s delay, a 500 ms offset and a 182.5 s
    /// song, the delay is 2.5 s, which gives 5 delay spacers and round(180 × 2) = 360 tick buttons.
    /// </summary>
    private void GenerateSongTicksUI(bool cleanTicks)
    {
        if (cleanTicks)
        {
            // Children are destroyed from the last index down.
            for (int i = tickContainer.childCount; i > 0; i--)
            {
                Destroy(tickContainer.GetChild(i - 1).gameObject);
            }
        }
            
        int delayTicksAmount = (Mathf.RoundToInt((level.songBeatDelay + ((float)level.songBeatOffset / 1000f)) * (level.songBPM / 60f)));
        int totalTicks = (Mathf.RoundToInt((level.song.length - (level.songBeatDelay + ((float)level.songBeatOffset / 1000f))) * (level.songBPM / 60f)));

        for (int i = 0; i < delayTicksAmount + trackerTopTickUIPadding; i++)
        {
            Instantiate(tickUIDelayPrefab, tickContainer);
        }

        // The dictionary is refilled from 0, so its keys are exactly the tick numbers 0 to
        // totalTicks - 1.
        tickUIPrefabDic.Clear();

        for (int i = 0; i < totalTicks; i++)
        {
            Transform tickButton;

            // Ticks 0, 4, 8 and so on use the light prefab.
            if (i % 4 == 0 || i == 0)
            {
                tickButton = Instantiate(tickUIPrefabLight, tickContainer);
            }
            else
            {
                tickButton = Instantiate(tickUIPrefab, tickContainer);
            }
            
            TickButtonPrefab tickButtonPrefab = tickButton.GetComponent<TickButtonPrefab>();

            // The loop variable is copied so that each listener keeps its own tick number rather
            // than the final value of i.
            int temp = i;
            tickButton.GetComponent<Button>().onClick.AddListener(() => TickUIListener(temp));

            tickButtonPrefab.tickNumber = i;
            tickButtonPrefab.tickNumberText.text = i.ToString();

            tickUIPrefabDic.Add(i, tickButton);
        }


        for (int i = 0; i < trackerBottomTickUIPadding; i++)
        {
            Instantiate(tickUIDelayPrefab, tickContainer);
        }

        if(pulseDic.Count > 0)
        {
            PushInLevelTicksUI();
        }

    }

    /// <summary>
    /// Draws each pulse's enemy sprites on its tick button, skipping pulses whose tick lies past
    /// the last button. Each entry is (lane, enemy type): x is a 1-based lane and y indexes
    /// enemyTypeImages, so (2, 3) sets the second image to sprite 3.
    /// </summary>
    private void PushInLevelTicksUI()
    {
        foreach (KeyValuePair<int, Pulse> pulseKeyValuePair in pulseDic)
        {
            Pulse pulse = pulseKeyValuePair.Value;

            if (pulse.spawnTick < tickUIPrefabDic.Count)
            {
                TickButtonPrefab tickButtonPrefab = tickUIPrefabDic[pulse.spawnTick].GetComponent<TickButtonPrefab>();
               
                foreach (Vector2 laneEnemy in pulse.pptList)
                {
                    int lane = Mathf.FloorToInt(laneEnemy[0]);
                    int enemyType = Mathf.FloorToInt(laneEnemy[1]);

                    tickButtonPrefab.images[lane - 1].sprite = enemyTypeImages[enemyType];
                }
            }
        }

        
    }

    /// <summary>
    /// Resets every lane image of one tick button to sprite 0, then draws editorSelectedPulse on
    /// it. With no pulse, the button is left blank.
    /// </summary>
    private void ReloadTickUI(int tickNumber)
    {
        TickButtonPrefab tickButtonPrefab = tickUIPrefabDic[tickNumber].GetComponent<TickButtonPrefab>();

        foreach (Image image in tickButtonPrefab.images)
        {
            image.sprite = enemyTypeImages[0];
        }

        if (editorSelectedPulse != null)
        {
            foreach (Vector2 laneEnemy in editorSelectedPulse.pptList)
            {
                int lane = Mathf.FloorToInt(laneEnemy[0]);
                int enemyType = Mathf.FloorToInt(laneEnemy[1]);

                tickButtonPrefab.images[lane - 1].sprite = enemyTypeImages[enemyType];
            }
        }
    }

    /// <summary>
    /// Selects a tick, gives its button the selected color and redraws it. While editing, the
    /// previous selection gets its normal color back on the next FixedUpdate, where
    /// UpdateTickPhysicSpawnerPosition recolors every tick except the selected one.
    /// </summary>
    private void TickUIListener(int tickNumber)
    {
        editorSelectedTickNumber = tickNumber;


        if (pulseDic.ContainsKey(tickNumber))
        {
            editorSelectedPulse = pulseDic[tickNumber];
        }

        tickUIColorBlock.normalColor = tickUIColors[2];
        tickUIPrefabDic[editorSelectedTickNumber].GetComponent<Button>().colors = tickUIColorBlock;

        editorTickNumberText.text = tickNumber.ToString();
        ReloadTick(tickNumber);
    }

    /// <summary>
    /// Sets editorSelectedPulse to the pulse at this tick, or to null. It then resets the large
    /// preview to sprite 0 and draws the lanes of that pulse.
    /// </summary>
    private void ReloadEditorImages(int tickNumber)
    {
        if (pulseDic.ContainsKey(tickNumber))
        {
            editorSelectedPulse = pulseDic[tickNumber];
        }
        else
        {
            editorSelectedPulse = null;
        }


        if (editorSelectedPulse != null && editorSelectedPulse.pptList.Count != 0)
        {
            foreach (Image im in editorTickImages)
            {
                im.sprite = enemyTypeImages[0];
            }

            foreach (Vector2 laneEnemy in editorSelectedPulse.pptList)
            {
                int lane = Mathf.FloorToInt(laneEnemy[0]);
                int enemyType = Mathf.FloorToInt(laneEnemy[1]);
                editorTickImages[lane - 1].sprite = enemyTypeImages[enemyType];
            }
        }
        else
        {
            foreach (Image im in editorTickImages)
            {
                im.sprite = enemyTypeImages[0];
            }
        }
    }

    /// <summary>
    /// Places one 3D marker per tick button at x = -(delay length + top padding + i × distance per
    /// beat), relative to the spawner at the origin where ButtonSync leaves it. With the default
    /// multiplier 2 at 120 BPM, the distance per beat is 20 / 2 = 10. A 2 s delay with a 500 ms
    /// offset gives 20 × 2.5 = 50, so tick 0 sits at -75 and tick 3 at -105.
    /// </summary>
    private void GenerateSongTicksPhysic(bool cleanTicks)
    {
        if (cleanTicks)
        {
            for (int i = tickPhysicSpawner.childCount; i > 0; i--)
            {
                Destroy(tickPhysicSpawner.GetChild(i - 1).gameObject);
            }
        }

        trackerDistPerSec = 10 * tackerSpacingBetweenTicksMultiplier;
        trackerDistPerBeat = trackerDistPerSec / ((decimal)level.songBPM / 60);
        trackerDelayLength = trackerDistPerSec * ((decimal)level.songBeatDelay + (decimal)level.songBeatOffset / 1000);
        Debug.Log("For bpm " + level.songBPM + " tracker distance per beat is " + trackerDistPerBeat);


        tickPhysicPrefabDic.Clear();
        decimal newOffset = trackerDelayLength + (decimal)trackerTopPadding;

        for (int i = 0; i < tickUIPrefabDic.Count; i++)
        {
            decimal distance;
            if (i == 0)
            {
                distance = newOffset;
            }
            else
            {
                distance = newOffset + (i * trackerDistPerBeat);
            }

            Vector3 trackerSpawnerPos = new Vector3((float)-distance, tickPhysicSpawner.position.y, tickPhysicSpawner.position.z);

            Transform newtick = Instantiate(tickPhysicPrefab, trackerSpawnerPos, Quaternion.identity, tickPhysicSpawner);
            TickPhysicPrefab newtickPrefab = newtick.GetComponent<TickPhysicPrefab>();

            newtickPrefab.tickNumber = i;
            newtickPrefab.tickNumberText.text = i.ToString();

            tickPhysicPrefabDic.Add(i, newtick);
        }

        // The track length is the last tick's distance minus BPM × trackerOffsetCorrection. With
        // 360 ticks at the numbers above, the last tick sits at -3665, and 3665 - 40.8 = 3624.2.
        trackerLength = -tickPhysicPrefabDic[tickPhysicPrefabDic.Count - 1].position.x - (level.songBPM * trackerOffsetCorrection);


        PushInLevelTicksPhysic();
    }

    /// <summary>
    /// Places an enemy model on each occupied lane of each pulse's marker. Its Enemy script,
    /// Animator and trails are turned off and it is scaled to trackerShipsScale, so the track only
    /// displays the level.
    /// </summary>
    private void PushInLevelTicksPhysic()
    {
        
        foreach (KeyValuePair<int, Pulse> pulseKeyValuePair in pulseDic)
        {
            Pulse pulse = pulseKeyValuePair.Value;

            if (pulse.spawnTick < tickPhysicPrefabDic.Count)
            {
                TickPhysicPrefab tickPhysicPrefab = tickPhysicPrefabDic[pulse.spawnTick].GetComponent<TickPhysicPrefab>();

                foreach (Vector2 laneEnemy in pulse.pptList)
                {
                    int lane = Mathf.FloorToInt(laneEnemy[0]);
                    int enemyType = Mathf.FloorToInt(laneEnemy[1]);

                    Transform tickPosition = tickPhysicPrefab.positions[lane - 1];
                    Transform newEnemy = Instantiate(enemyTypePrefabs[enemyType], tickPosition.position, Quaternion.Euler(0, -90, 0), tickPosition);


                    if (newEnemy.GetComponent<Enemy>())
                    {
                        newEnemy.GetComponent<Enemy>().enabled = false;
                    }

                    if (newEnemy.GetComponent<Animator>())
                    {
                        newEnemy.GetComponent<Animator>().enabled = false;
                    }

                    TrailRenderer[] trailRenderers = newEnemy.GetComponentsInChildren<TrailRenderer>();
                    if (trailRenderers.Length > 0)
                    {
                        foreach (TrailRenderer trl in trailRenderers)
                            trl.enabled = false;
                    }

                    newEnemy.localScale = Vector3.one * trackerShipsScale;
                }
            }
        }
    }

    /// <summary>
    /// Moves the spawner to sliderVal × (trackerLength + trackerBottomPadding × sliderVal) -
    /// trackerTopPadding × (1 - sliderVal). At 0 it sits at -25, and at 1 it sits at trackerLength
    /// + trackerBottomPadding. With the example above and no bottom padding, tick 359 then ends at
    /// 3624.2 - 3665 = -40.8.
    /// </summary>
    private void UpdateTickPhysicSpawnerPosition()
    {
        float newValue = sliderVal * (trackerLength - -trackerBottomPadding * sliderVal) - trackerTopPadding * (1 - sliderVal);
        tickPhysicSpawner.position = new Vector3(newValue, 0, 0);


        for (int i = 0; i < tickPhysicPrefabDic.Count; i++)
        {
            TickPhysicPrefab tickPhysicPrefab = tickPhysicPrefabDic[i].GetComponent<TickPhysicPrefab>();

            int tickNumber = tickPhysicPrefab.tickNumber;

            Button tickButton = tickUIPrefabDic[tickNumber].GetComponent<Button>();
            Vector3 tickPhysicPrefabDicPosition = tickPhysicPrefabDic[i].position;
            // Markers with world x from -50 to 0 count as active: their visual is shown, they join
            // tickPhysicActiveList and their buttons take color 1. The rest are hidden and take
            // color 0, while the selected tick keeps its selected color.
            if (tickPhysicPrefabDicPosition.x >= -50 && tickPhysicPrefabDicPosition.x <= 0)
            {
                if (!tickPhysicActiveList.Contains(tickPhysicPrefabDic[i]))
                {
                    tickPhysicActiveList.Add(tickPhysicPrefabDic[i]);
                }

                tickPhysicPrefab.visual.gameObject.SetActive(true);

                if (tickNumber != editorSelectedTickNumber)
                {
                    tickUIColorBlock.normalColor = tickUIColors[1];
                    tickButton.colors = tickUIColorBlock;
                }
            }
            else
            {
                if (tickPhysicActiveList.Contains(tickPhysicPrefabDic[i]))
                {
                    tickPhysicActiveList.Remove(tickPhysicPrefabDic[i]);
                }

                tickPhysicPrefab.visual.gameObject.SetActive(false);

                if (tickNumber != editorSelectedTickNumber)
                {
                    tickUIColorBlock.normalColor = tickUIColors[0];
                    tickButton.colors = tickUIColorBlock;
                }
            }
        }
    }

    /// <summary>
    /// Destroys the first child under each lane position of this marker, then rebuilds the enemy
    /// models from editorSelectedPulse.
    /// </summary>
    private void ReloadTickPhysic(int tickNumber)
    {
        TickPhysicPrefab tickPhysicPrefab = tickPhysicPrefabDic[tickNumber].GetComponent<TickPhysicPrefab>();
        
        foreach (Transform position in tickPhysicPrefab.positions)
        {
            if (position.childCount > 0)
            {
                Transform child = position.GetChild(0);
                Destroy(child.gameObject);
            }
        }

        if (editorSelectedPulse != null)
        {
            foreach (Vector2 laneEnemy in editorSelectedPulse.pptList)
            {
                int lane = Mathf.FloorToInt(laneEnemy[0]);
                int enemyType = Mathf.FloorToInt(laneEnemy[1]);

                Transform tickPosition = tickPhysicPrefab.positions[lane - 1];
                Transform newEnemy = Instantiate(enemyTypePrefabs[enemyType], tickPosition.position, Quaternion.Euler(0, -90, 0), tickPosition);


                if (newEnemy.GetComponent<Enemy>())
                {
                    newEnemy.GetComponent<Enemy>().enabled = false;
                }

                if (newEnemy.GetComponent<Animator>())
                {
                    newEnemy.GetComponent<Animator>().enabled = false;
                }

                TrailRenderer[] trailRenderers = newEnemy.GetComponentsInChildren<TrailRenderer>();
                if (trailRenderers.Length > 0)
                {
                    foreach (TrailRenderer trl in trailRenderers)
                        trl.enabled = false;
                }
                    
                newEnemy.localScale = Vector3.one * trackerShipsScale;
            }
        }
    }


    /// <summary>
    /// Maps the slider fraction to the row's x. 0 puts the row at x 0, and 1 puts it at minus the x
    /// of the button at index Count - 16 + trackerBottomTickUIPadding, as measured on the first
    /// call after a reset.
    /// </summary>
    public void OnSliderValueChange(float value)
    {
        if (maxTickContainerXPos == 0)
        {
            maxTickContainerXPos = -tickUIPrefabDic[tickUIPrefabDic.Count - 16 + trackerBottomTickUIPadding].position.x;
        }

        tickContainer.position = new Vector2(value * maxTickContainerXPos, tickContainer.position.y);
    }

    /// <summary>
    /// Inverse of OnSliderValueChange: scrolling the row by hand sets the slider to the row's x
    /// divided by the same limit.
    /// </summary>
    public void OnScrollRectValueChange(Vector2 value)
    {

        if (maxTickContainerXPos == 0)
        {
            maxTickContainerXPos = -tickUIPrefabDic[tickUIPrefabDic.Count - 16 + trackerBottomTickUIPadding].position.x;
        }
        slider.value = tickContainer.position.x / maxTickContainerXPos;
    }

    /// <summary>
    /// Manual scrubbing pauses the song and stops auto-follow; dragging and scrolling the row below
    /// do the same.
    /// </summary>
    public void SliderPointerDown()
    {
        Pause(true);
        followSelectedTick = false;
    }

    public void BeginDrag()
    {
        Pause(true);
        followSelectedTick = false;
    }

    public void Scroll()
    {
        Pause(true);
        followSelectedTick = false;
    }

    /// <summary>
    /// Shows the yes/no panel and checks once per frame until a button sets confirmationVariable.
    /// Callers run it with yield return StartCoroutine, then read confirmationVariable and set it
    /// back to Default.
    /// </summary>
    IEnumerator Confirmation(string advice, string question)
    {
        checkStuffPanel.SetActive(true);
        confirmationVariable = ConfirmAnswers.Default;
        checkStuffAdviceText.text = advice;
        checkStuffQuestionText.text = question;



        while (confirmationVariable == ConfirmAnswers.Default)
        {
            yield return null;
        }



        checkStuffPanel.SetActive(false);
    }

    public void ButtonConfirmationYes()
    {
        confirmationVariable = ConfirmAnswers.Yes;
    }

    public void ButtonConfirmationNo()
    {
        confirmationVariable = ConfirmAnswers.No;
    }

    public void TutorialPanelToggle()
    {
        if (tutorialPanel.activeSelf)
            tutorialPanel.SetActive(false);
        else
            tutorialPanel.SetActive(true);
    }

    /// <summary>
    /// Toggles the volume panel, but only while its parent is shown.
    /// </summary>
    public void ButtonVolumes()
    {
        if (volumesPanel.transform.parent.gameObject.activeSelf)
        {
            if (!volumesPanel.activeSelf)
            {
                volumesPanel.SetActive(true);
            }
            else
            {
                volumesPanel.SetActive(false);
            }
        }
    }

    public void MasterVolumeSlider(Slider slider)
    {
        PlayerPrefs.SetFloat("MasterVolume", slider.value);
        SycnVolumeSliders();
    }

    public void MusicVolumeSlider(Slider slider)
    {
        PlayerPrefs.SetFloat("MusicVolume", slider.value);
        SycnVolumeSliders();
    }

    public void EffectsVolumeSlider(Slider slider)
    {
        PlayerPrefs.SetFloat("EffectsVolume", slider.value);
        SycnVolumeSliders();
    }

    /// <summary>
    /// Loads the three stored volumes into the sliders; a key that was never set reads as 0. Each
    /// source gets master times its channel, so master 0.8 with music 0.5 gives the song 0.4. The
    /// metronome click uses the effects channel, and both song sources use music.
    /// </summary>
    private void SycnVolumeSliders()
    {
        masterSlider.value = PlayerPrefs.GetFloat("MasterVolume");
        musicSlider.value = PlayerPrefs.GetFloat("MusicVolume");
        effectsSlider.value = PlayerPrefs.GetFloat("EffectsVolume");

        metronome.metronomeAudioSource.volume = PlayerPrefs.GetFloat("MasterVolume") * PlayerPrefs.GetFloat("EffectsVolume");
        ass.volume = PlayerPrefs.GetFloat("MasterVolume") * PlayerPrefs.GetFloat("MusicVolume");
        assMetronome.volume = PlayerPrefs.GetFloat("MasterVolume") * PlayerPrefs.GetFloat("MusicVolume");
    }

    /// <summary>
    /// Starts a fresh level with the -1 values for BPM, delay and offset, but keeps the song
    /// already loaded.
    /// </summary>
    public void ButtonNewLevel()
    {
        newLevelButton_selector.SetActive(true);
        loadLevelButton_selector.SetActive(false);


        AudioClip previousSong = level.song;
        level = new Level();
        level.difficulty = LevelDifficulty._default;
        level.type = LevelType._community;
        level.songBPM = -1;
        level.songBeatDelay = -1;
        level.songBeatOffset = -1;

        loadLevelPathText.text = LocalizationManager.instance.GetLocalizedValue("editor_new_level");
        loadLevelPathText.color = Color.white;
        level.song = previousSong;

        CheckIfSelectedLevelAndSong();
    }

    /// <summary>
    /// levelPath is cleared first so that OpenFilePanel waits for a new choice.
    /// </summary>
    public void ButtonLoadLevel()
    {
        newLevelButton_selector.SetActive(false);
        loadLevelButton_selector.SetActive(true);


        levelPath = null;
        StartCoroutine(ButtonLoadLevelCoroutine());
    }

    /// <summary>
    /// After the file panel returns, reads and imports the chosen level, then puts the song held
    /// before the import back on the new level. It then searches the music folder for a file named
    /// like level.songFile and loads it directly, without the panel. Any read or import exception
    /// shows the read error.
    /// </summary>
    IEnumerator ButtonLoadLevelCoroutine()
    {
        AudioClip previousSong = level.song;
        yield return StartCoroutine(OpenFilePanel("Levels Folder <size=10>.txt</size>", Sercheables.Levels));

        // "error" means the panel was closed or cancelled, so nothing changes.
        if (levelPath != "error")
        {
            try
            {
                if (levelPath != null)
                {
                    string fileName = Path.GetFileName(levelPath);
                    string fileTex = File.ReadAllText(levelPath);
                    level = LevelLogic.ImportLevel(fileName, fileTex);

                    loadLevelPathText.color = Color.white;
                    loadLevelPathText.text = fileName;
                    level.song = previousSong;


                    List<FileInfo> fileInfoList = SearchFileInfos(Sercheables.Songs);
                    foreach (FileInfo fi in fileInfoList)
                    {
                        if (fi.Name == level.songFile)
                        {
                            ButtonLoadSong(fi.FullName);
                        }
                    }

                    CheckIfSelectedLevelAndSong();

                }
                else
                {
                    loadLevelPathText.color = Color.red;
                    loadLevelPathText.text = LocalizationManager.instance.GetLocalizedValue("editor_nullpath");
                }

            }
            catch
            {
                loadLevelPathText.color = Color.red;
                loadLevelPathText.text = LocalizationManager.instance.GetLocalizedValue("editor_read_error");
            }

        }


    }

    public void ButtonLoadSong(string songPath)
    {
        StartCoroutine(ButtonLoadSongCoroutine(songPath));
    }

    /// <summary>
    /// Clears songPath so that OpenFilePanel waits for a choice; the overload that takes a path
    /// skips the panel.
    /// </summary>
    public void ButtonLoadSong()
    {
        songPath = null;
        StartCoroutine(ButtonLoadSongCoroutine(null));
    }

    /// <summary>
    /// Records the file name in level.songFile at once; the clip itself arrives later through
    /// FetchSong.
    /// </summary>
    IEnumerator ButtonLoadSongCoroutine(string givenSongPath)
    {
        loadSongButton_selector.SetActive(true);

        if (givenSongPath == null)
        {
            yield return StartCoroutine(OpenFilePanel("Music Folder <size=10>.ogg .wav .mp3</size>", Sercheables.Songs));
        }
        else
        {
            songPath = givenSongPath;
        }


        if (songPath != "error")
        {
            try
            {
                if (songPath != null)
                {
                    
                    loadSongPathText.color = Color.white;
                    loadSongPathText.text = Path.GetFileName(songPath);
                    level.songFile = loadSongPathText.text;

                    StartCoroutine(FetchSong(songPath));
                }
                else
                {
                    loadSongPathText.color = Color.red;
                    loadSongPathText.text = LocalizationManager.instance.GetLocalizedValue("editor_nullpath");
                }

            }
            catch
            {
                loadSongPathText.color = Color.red;
                loadSongPathText.text = LocalizationManager.instance.GetLocalizedValue("editor_catch_error");
            }

        }

    }

    IEnumerator FetchSong(string path)
    {
        string loadSongPathTextPrior = loadSongPathText.text; //dejo el path donde estaba si fuera menor de 10 min
        loadSongPathText.text = LocalizationManager.instance.GetLocalizedValue("editor_fetching");
        string url = string.Format("file://{0}", path);
        AudioClip song = null;
        UnityWebRequest www = null;
        AudioType audioType = AudioType.OGGVORBIS;

        if (url.Contains(".ogg"))
        {
            audioType = AudioType.OGGVORBIS;
        }
        else if (url.Contains(".wav"))
        {
            audioType = AudioType.WAV;
        }
        else if (url.Contains(".mp3"))
        {
            audioType = AudioType.MPEG;
        }

        if(audioType != AudioType.MPEG)
        {
            www = UnityWebRequestMultimedia.GetAudioClip(url, audioType);
        }
        else
        {
            www = UnityWebRequest.Get(url);
        }


        yield return www.SendWebRequest();

        if (www.isNetworkError)
        {
            Debug.LogWarning(www.error);
        }
        else
        {
            if (audioType != AudioType.MPEG)
            {
                song = DownloadHandlerAudioClip.GetContent(www);
            }
            else
            {
                byte[] rawSongData = www.downloadHandler.data;
                // Assigns the decoded clip and yields it, which waits one frame.
                yield return song = NAudioPlayer.FromMp3Data(rawSongData);
            }
        
        }
        www.Dispose();


        // Songs must be shorter than 600 s, which is 10 minutes. A song that could not be read
        // changes nothing.
        if (song == null)
        {
            loadSongPathText.color = Color.red;
            loadSongPathText.text = LocalizationManager.instance.GetLocalizedValue("editor_catch_error");
        }
        else if (song.length < 600)
        {
            if (song != null)
            {
                level.song = song;
            }

            ass.clip = song;
            assMetronome.clip = song;
            ass.Play();
            CheckIfSelectedLevelAndSong();

            loadSongPathText.text = loadSongPathTextPrior;
        }
        else
        {
            loadSongPathText.color = Color.red;
            loadSongPathText.text = LocalizationManager.instance.GetLocalizedValue("editor_songtoolong_error");
        }

    }

    /// <summary>
    /// Sync becomes interactable once the level has a song clip.
    /// </summary>
    private void CheckIfSelectedLevelAndSong()
    {
        if (level.song != null && level != null)
        {
            syncButton.interactable = true;
        }
        else syncButton.interactable = false;
    }

    /// <summary>
    /// Locks the file buttons and rewinds the song, slider and 3D track. It clears the scroll limit
    /// cache and the active markers, then opens the song details panel. Inputs are prefilled from
    /// level unless they hold -1, and the duration is stored as m:ss, so 185.4 s gives 3:05.
    /// </summary>
    public void ButtonSync()
    {
        LevelDetailSetActive(false);
        newLevelButton.interactable = false;
        loadLevelButton.interactable = false;
        loadSongButton.interactable = false;
        syncButton.interactable = false;

        ass.Stop();
        ass.time = 0;
        slider.value = 0;
        tickPhysicSpawner.position = Vector3.zero;
        maxTickContainerXPos = 0;
        tickPhysicActiveList.Clear();

        songDetailsMenu.SetActive(true);


        if (level.songBPM != -1)
        {
            BPMInput.text = level.songBPM.ToString();
        }
        if (level.songBeatDelay != -1)
        {
            beatDelayInput.text = level.songBeatDelay.ToString();
        }

        if (level.songBeatOffset != -1)
        {
            beatOffsetInput.text = level.songBeatOffset.ToString();
        }

        
        int minutes = Mathf.FloorToInt(ass.clip.length / 60);
        int seconds = Mathf.FloorToInt(ass.clip.length - minutes * 60);
        level.songDuration = string.Format("{0:0}:{1:00}", minutes, seconds);

        // Imported pulses go into pulseDic only when it is empty, so edits already made are kept
        // on a second Sync.
        if (level.pulseList.Count > 0 && pulseDic.Count <= 0)
        {
            foreach(Pulse p in level.pulseList)
            {
                if (!pulseDic.ContainsKey(p.spawnTick))
                {
                    pulseDic.Add(p.spawnTick, p);
                }
            }
        }

    }

    /// <summary>
    /// Requires filled details and at least one pulse. It then rebuilds and sorts level.pulseList,
    /// quick saves, marks the level as _levelEditor and hands it to the game scene through
    /// SongsArray.currentLevel, where Start picks it up again on return.
    /// </summary>
    public void ButtonTryLevel()
    {
        Pause(true);
        // StartCoroutine runs FillLevelDetailsPanel up to its first yield at once, so the inputs
        // hold level's values before the check below reads them.
        StartCoroutine(FillLevelDetailsPanel());

        if (!CheckLevelDetailsMissingParameters())
        {
            NotificationManager.Instance.Notify(NotifColors._red
                                                , NotifSprites._cross
                                                , "Level Details are not filled! Please fill them to unlock this feature"
                                                , 5);
            return;
        }

        if (pulseDic.Count < 1)
        {
            NotificationManager.Instance.Notify(NotifColors._red
                                                , NotifSprites._quaver
                                                , "There are no enemies!"
                                                , 3);
            return;
        }

            
        // Pulses with no enemies are dropped, and the rest are sorted by tick.
        level.pulseList.Clear();

        foreach (KeyValuePair<int, Pulse> pan in pulseDic)
        {
            if (pan.Value.pptList.Count > 0)
            {
                level.pulseList.Add(new Pulse(pan.Key, pan.Value.pptList));
            }
        }


        level.pulseList.Sort(SortByTickNumber);

        ButtonQuickSave(true);


        level.type = LevelType._levelEditor;
        SongsArray.currentLevel = level;

        TransitionManager.Instance.Transition("GameScene");

    }

    public void ButtonQuickSave()
    {
        ButtonQuickSave(true);
    }

    /// <summary>
    /// Writes over the level file whose name is level.fileName. With no match, it saves to
    /// &lt;cleaned title&gt;_Quicksave.txt in the levels folder. No overwrite prompt is shown.
    /// </summary>
    public void ButtonQuickSave(bool fillLevelDetails)
    {
        Pause(true);
        if (fillLevelDetails)
        {
            StartCoroutine(FillLevelDetailsPanel());
        }
        
        if(!CheckLevelDetailsMissingParameters())
        {
            NotificationManager.Instance.Notify(NotifColors._red
                                                , NotifSprites._cross
                                                , "Level Details are not filled! Please fill them to unlock this feature"
                                                , 5);
            return;
        }

        level.pulseList.Clear();

        foreach (KeyValuePair<int, Pulse> pan in pulseDic)
        {
            if (pan.Value.pptList.Count > 0)
            {
                level.pulseList.Add(new Pulse(pan.Key, pan.Value.pptList));
            }
        }

        level.pulseList.Sort(SortByTickNumber);


        FileInfo fileToSave = null;

        // An empty or null fileName skips the search and falls through to the title-based name.
        if (level.fileName != string.Empty && level.fileName != null)
        {
            List<FileInfo> fileInfoList = SearchFileInfos(Sercheables.Levels);

            foreach (FileInfo fi in fileInfoList)
            {
                if (fi.Name == level.fileName)
                {
                    fileToSave = fi;
                }
            }
        }
        

        if (fileToSave == null)
        {
            // For a title "Boss: Rush?" this gives Global.levelsPath + "Boss Rush_Quicksave.txt".
            string fileName = Global.levelsPath + FileNameCleaning(level.title) + "_Quicksave.txt";
            SaveLevel(fileName, true);
        }
        else
        {
            
            SaveLevel(fileToSave.FullName, true);
        }
            
    }



    /// <summary>
    /// Brings level.pulseList up to date as saving does, then swaps the editor and the top-left
    /// buttons for the level details panel.
    /// </summary>
    public void ButtonSetDetails()
    {
        Pause(true);
        level.pulseList.Clear();

        foreach (KeyValuePair<int, Pulse> pan in pulseDic)
        {
            if (pan.Value.pptList.Count > 0)
            {
                level.pulseList.Add(new Pulse(pan.Key, pan.Value.pptList));
            }
        }

        level.pulseList.Sort(SortByTickNumber);
        LevelDetailSetActive(true);
        TopLeftButtonsSetActive(false);
        EditorSetActive(false);
    }







    /// <summary>
    /// Stops any metronome preview, then enables Continue only when all three fields parse into
    /// range: BPM 40 to 250, delay 0 to 60 s, offset 0 to 999 ms. Text that fails to parse counts
    /// as 0, which fails the BPM test.
    /// </summary>
    public void SongDetailsInputOnValueChanged()
    {
        metronome_Player.StopSong();

        if (BPMInput.text != string.Empty && beatDelayInput.text != string.Empty && beatOffsetInput.text != string.Empty)
        {
            int bpm;
            int.TryParse(BPMInput.text, out bpm);

            int delay;
            int.TryParse(beatDelayInput.text, out delay);

            int offset;
            int.TryParse(beatOffsetInput.text, out offset);

            if (bpm >= 40 && bpm <= 250 && delay >= 0 && delay <= 60 && offset >= 0 && offset <= 999)
            {
                SongDetailsContinue.interactable = true;
                return;
            }
        }

        SongDetailsContinue.interactable = false;
    }

    /// <summary>
    /// Clamps the fields into the same ranges when editing ends. "300" becomes "250", and an
    /// unparsable BPM, read as 0, becomes "40".
    /// </summary>
    public void SongDetailsInputOnEndEdit()
    {
        metronome_Player.StopSong();

        if (BPMInput.text != string.Empty && beatDelayInput.text != string.Empty && beatOffsetInput.text != string.Empty)
        {
            int bpm;
            int.TryParse(BPMInput.text, out bpm);

            int delay;
            int.TryParse(beatDelayInput.text, out delay);

            int offset;
            int.TryParse(beatOffsetInput.text, out offset);

            if (bpm <= 40)
                BPMInput.text = "40";
            if (bpm >= 250)
                BPMInput.text = "250";

            if (delay < 0)
                beatDelayInput.text = "0";
            if (delay >= 60)
                beatDelayInput.text = "60";

            if (offset < 0)
                beatOffsetInput.text = "0";
            if (offset > 999)
                beatOffsetInput.text = "999";
        }
    }

    /// <summary>
    /// Previews the sync by starting the metronome over the song. The click starts after delay ×
    /// 1000 + offset ms, so a 2 s delay and a 500 ms offset give 2500. With the skip toggle on, the
    /// song starts at 1.5 s, one second before the first beat. A running preview is stopped and
    /// this method is called again.
    /// </summary>
    public void ButtonSongDetailsPlay()
    {
        int bpm;
        int.TryParse(BPMInput.text, out bpm);

        int delay;
        int.TryParse(beatDelayInput.text, out delay);

        int offset;
        int.TryParse(beatOffsetInput.text, out offset);

        metronome.metronomeSound = true;
        if (metronome_Player.active)
        {
            ButtonSongDetailsStop();
            ButtonSongDetailsPlay();
            return;
        }

        if (bpm >= 40 && bpm <= 250 && delay >= 0 && delay <= 60 && offset >= 0 && offset <= 999)
        {

            float sum_delay_offset = (float)(offset + delay * 1000);

            if (skipDelayToggle.isOn && sum_delay_offset > 1000)
            {
                assMetronome.time = (sum_delay_offset - 1000) / 1000;
            }

            metronome.OffsetMS = sum_delay_offset;
            metronome.Bpm = (int.Parse(BPMInput.text));
            metronome_Player.PlaySong(true);

            return;
        }
        else
        {
            if (delay >= 0 && delay <= 60 && offset >= 0 && offset <= 999)
            {
                float sum_delay_offset = (float)(offset + delay * 1000);

                if (skipDelayToggle.isOn && sum_delay_offset > 1000)
                {
                    assMetronome.time = (sum_delay_offset - 1000) / 1000;
                }
                
            }

            // An out-of-range BPM plays with fixed metronome settings, still honoring the skip
            // toggle when delay and offset are in range.
            metronome.OffsetMS = 1000000;
            metronome.Bpm = 100;           
            metronome_Player.PlaySong(true);
        }       
    }



    public void MetronomeVisualization()
    {
        StartCoroutine(MetronomeVisualizationCoroutine());
    }

    /// <summary>
    /// Flashes the metronome label red for 0.05 s of real time, which Time.timeScale does not
    /// affect.
    /// </summary>
    public IEnumerator MetronomeVisualizationCoroutine()
    {
        metronome.metronomeSound = true;
        metronomeImg.color = Color.red;
        yield return new WaitForSecondsRealtime(0.05f);
        metronomeImg.color = metronomeImgOriginalColor;
    }

    public void ButtonSongDetailsStop()
    {
        metronome_Player.StopSong();
    }

    /// <summary>
    /// Stores BPM, delay and offset with int.Parse, which depends on Continue being interactable
    /// only for valid input. It swaps the file buttons for test, quick save and details, builds
    /// both tick tracks and selects tick 0.
    /// </summary>
    public void ButtonSongDetailsContinue()
    {
        level.songBPM = int.Parse(BPMInput.text);
        level.songBeatDelay = int.Parse(beatDelayInput.text);
        level.songBeatOffset = int.Parse(beatOffsetInput.text);

        metronome.metronomeSound = false; //esto lo necesito para cuando le doy al continue se pare la audio source

        loadLevelButton.transform.parent.gameObject.SetActive(false);
        loadSongButton.transform.parent.gameObject.SetActive(false);
        syncButton.gameObject.SetActive(false);


        tryLevelButton.gameObject.SetActive(true);
        quickSaveButton.gameObject.SetActive(true);
        setDetailsButton.gameObject.SetActive(true);


        if (tickPhysicActiveList.Count > 0)
        {
            for (int i = tickPhysicActiveList.Count; i > 0;)
            {
                Destroy(tickPhysicActiveList[0]);
            }
        }
        // The UI row is built first, because the 3D track creates one marker per entry of
        // tickUIPrefabDic.
        GenerateSongTicksUI(true);
        GenerateSongTicksPhysic(true);

        SongDetailsSetActive(false);
        EditorSetActive(true);
        TopLeftButtonsSetActive(true);

        TickUIListener(0);
    }








    /// <summary>
    /// Orders pulses by ascending spawnTick for List.Sort.
    /// </summary>
    private int SortByTickNumber(Pulse p1, Pulse p2)
    {
        return p1.spawnTick.CompareTo(p2.spawnTick);
    }

    /// <summary>
    /// Key repeat state read by Update, in seconds: the current gap, the starting and smallest
    /// gaps, and how much the gap shrinks per step.
    /// </summary>
    private float tope = 0.5f;
    private float maxTope = 0.5f;
    private float minTope = 0.04f;
    private float decay = 0.15f;
    /// <summary>
    /// Tap times and the gaps between them, used by the tap tempo button.
    /// </summary>
    private List<float> taps = new List<float>(20);
    private List<float> tapIntervals = new List<float>();


    /// <summary>
    /// Shows the BPM as 60 divided by the mean gap between taps, so taps at 0, 0.5 and 1.0 s give
    /// 120 BPM. Once 24 gaps are held, the oldest tap and gap are dropped, so the mean covers the
    /// latest 23. Each tap restarts the idle timer, and the first tap of a run starts the reset
    /// coroutine.
    /// </summary>
    public void ButtonTapMeter()
    {
        taps.Add(Time.time);

        programReset = true;
        resetCounter = 0;

        float suma = 0;

        foreach (float interval in tapIntervals)
        {
            suma += interval;
        }


        // The idle limit comes from the gaps before this tap: twice their mean once more than five
        // exist, otherwise 2 s. With a 0.5 s mean, one second without a tap ends the run.
        if (tapIntervals.Count > 5)
        {
            time2Wait4Reset = (suma / tapIntervals.Count) * 2;
        }
        else
        {
            time2Wait4Reset = 2;
        }


        if (taps.Count > 1)
        {
            tapIntervals.Add(taps[taps.Count - 1] - taps[taps.Count - 2]);
        }
        else
        {
            StartCoroutine(ButtonTapMeterResetCounter());
        }


        if (tapIntervals.Count == 0)
        {
            tapButtonText.text = 0.ToString();
        }
        else if (tapIntervals.Count > 0 && tapIntervals.Count < 24)
        {
            float numADividir = 0;

            foreach (float interval in tapIntervals)
            {
                numADividir += interval;
            }

            tapButtonText.text = (1 / (numADividir / tapIntervals.Count) * 60).ToString("F0");
        }
        else
        {

            taps.RemoveAt(0);
            tapIntervals.RemoveAt(0);

            float numADividir = 0;

            foreach (float interval in tapIntervals)
            {
                numADividir += interval;
            }

            tapButtonText.text = (1 / (numADividir / tapIntervals.Count) * 60).ToString("F0");
        }
    }

    /// <summary>
    /// Adds frame time while programReset holds, until the idle limit is reached. A tap sets
    /// resetCounter back to 0, so the run lasts while taps keep coming. Afterwards the label
    /// returns to its tap prompt and both lists are emptied.
    /// </summary>
    IEnumerator ButtonTapMeterResetCounter()
    {
        while (!programReset)
        {
            yield return new WaitForSeconds(0.2f);
        }

        while (programReset && resetCounter < time2Wait4Reset)
        {
            resetCounter += Time.deltaTime;
            yield return null;
        }

        programReset = false;
        tapButtonText.text = LocalizationManager.instance.GetLocalizedValue("editor_tap");
        taps.Clear();
        tapIntervals.Clear();

    }






    private void OpenFilePanelSetActive(bool active)
    {
        openFilePanel.SetActive(active);
    }

    /// <summary>
    /// Pauses the song and replaces the file buttons with one per matching file, labelling songs
    /// with their extension first. It hides the top-left buttons, shows the panel and waits frame
    /// by frame until this search's path field is set. Callers set that field to null before
    /// starting; otherwise the wait ends at once.
    /// </summary>
    IEnumerator OpenFilePanel(string description, Sercheables searchFor)
    {
        Pause(true);
        openFileDescription.text = description;

        if (openFileButtonsList.Count > 0)
        {
            foreach (GameObject go in openFileButtonsList)
            {
                Destroy(go);
            }
        }


        openFileButtonsList.Clear();
        List<FileInfo> fileInfoList = SearchFileInfos(searchFor);

        foreach (FileInfo fi in fileInfoList)
        {
            GameObject newButton = Instantiate(openFileButtonPrefab, transform.position, Quaternion.identity, OpenFileButtonContainer);
            openFileButtonsList.Add(newButton);

            string temp = fi.FullName;

            if (searchFor == Sercheables.Songs)
            {
                newButton.GetComponentInChildren<InputField>().text = fi.Extension + " - " + fi.Name;
            }
            else
            {
                newButton.GetComponentInChildren<InputField>().text = fi.Name;
            }

            newButton.GetComponent<Button>().onClick.AddListener(() => OpenFileButtonListener(searchFor, temp));
        }

        TopLeftButtonsSetActive(false);

        OpenFilePanelSetActive(true);


        if (searchFor == Sercheables.Levels)
        {
            while (levelPath == null || levelPath == string.Empty)
            {
                yield return null;
            }
        }
        else
        {
            while (songPath == null || songPath == string.Empty)
            {
                yield return null;
            }
        }

        OpenFilePanelSetActive(false);

        TopLeftButtonsSetActive(true);
        yield return null;
    }

    /// <summary>
    /// Sets both paths to "error" before storing the chosen one, so a wait on the other kind also
    /// ends and its caller sees a cancel.
    /// </summary>
    public void OpenFileButtonListener(Sercheables searchFor, string fullName)
    {
        OpenFilePanelSetActive(false);
        levelPath = "error";
        songPath = "error";

        if (searchFor == Sercheables.Levels)
        {
            levelPath = fullName;
        }
        else
        {
            songPath = fullName;
        }
    }

    /// <summary>
    /// Ends any file panel wait as a cancel; OpenFilePanel then hides the panel itself.
    /// </summary>
    public void ButtonExitOpenFilePanel()
    {
        levelPath = "error";
        songPath = "error";
    }

    /// <summary>
    /// Lists the files directly inside the levels or music folder, keeping .txt for levels and
    /// .wav, .ogg or .mp3 for songs. The comparison is case-sensitive, so .TXT is left out.
    /// </summary>
    List<FileInfo> SearchFileInfos(Sercheables searchFor)
    {
        DirectoryInfo dirInfo;
        if (searchFor == Sercheables.Levels)
        {
            dirInfo = new DirectoryInfo(Global.levelsPath);
        }
        else
        {
            dirInfo = new DirectoryInfo(Global.musicPath);
        }

        FileInfo[] allFileInfo = dirInfo.GetFiles();
        List<FileInfo> fileInfoList = new List<FileInfo>();

        foreach (FileInfo fi in allFileInfo)
        {
            if (searchFor == Sercheables.Levels && fi.Extension == ".txt")
            {
                fileInfoList.Add(fi);
            }
            else if (searchFor == Sercheables.Songs)
            {
                if (fi.Extension == ".wav" || fi.Extension == ".ogg" || fi.Extension == ".mp3")
                {
                    fileInfoList.Add(fi);
                }
            }
        }

        return fileInfoList;
    }








    /// <summary>
    /// The name field starts with the level's file name, or with its title plus .txt when it has
    /// none.
    /// </summary>
    private void SaveAsPanelSetActive(bool active)
    {
        if (active)
        {
            saveFilePanel.SetActive(true);
            if (level.fileName != null && level.fileName != string.Empty)
            {
                saveAsInput.text = level.fileName;
            }
            else
            {
                saveAsInput.text = level.title + ".txt";
            }

            ReloadSaveAsButtons();
        }
        else
        {
            saveFilePanel.SetActive(false);
            ReloadSaveAsButtons();
        }

    }

    /// <summary>
    /// Rebuilds one row per level file, each with a save button that overwrites the file and a
    /// remove button that deletes it. Both use the directory joined by "/" to the cleaned file
    /// name.
    /// </summary>
    public void ReloadSaveAsButtons()
    {


        if (saveFileButtonsList.Count > 0)
        {
            foreach (GameObject go in saveFileButtonsList)
            {
                Destroy(go);
            }
        }

        List<FileInfo> fileInfoList = SearchFileInfos(Sercheables.Levels);

        foreach (FileInfo fi in fileInfoList)
        {
            GameObject newButton = Instantiate(saveFileButtonPrefab, transform.position, Quaternion.identity, saveAsButtonContainer);
            saveFileButtonsList.Add(newButton);

            string temp = fi.DirectoryName + "/" + FileNameCleaning(fi.Name);

            SaveFileButton saveFileButton = newButton.GetComponent<SaveFileButton>();

            saveFileButton.saveButton.onClick.AddListener(() => SaveAsButtonListener(temp));
            saveFileButton.removeButton.onClick.AddListener(() => RemoveSongButtonListener(temp));
            saveFileButton.levelName.text = fi.Name;
        }
    }

    public void SaveAsButtonListener(string fullName)
    {
        SaveLevel(fullName);
    }

    public void RemoveSongButtonListener(string fullName)
    {
        RemoveLevel(fullName);
    }

    /// <summary>
    /// Appends .txt unless the text already contains it anywhere: "boss" becomes "boss.txt", while
    /// "a.txt.bak" is kept as typed.
    /// </summary>
    public void SaveAsButton()
    {
        string inputName = saveAsInput.text;
        string fileName = string.Empty;

        if (inputName.Contains(".txt"))
        {
            fileName = inputName;
        }
        else
        {
            fileName = inputName + ".txt";
        }

        // The file is written, and remembered for quick save, under the cleaned name.
        level.fileName = FileNameCleaning(fileName);
        SaveLevel(Global.levelsPath + level.fileName);
    }

    /// <summary>
    /// Removes the characters / : * ? &lt; &gt; | " and \ from a name, so "Intro: Part 1?" becomes
    /// "Intro Part 1". All other characters, including spaces at either end, are kept.
    /// </summary>
    private string FileNameCleaning(string fileName)
    {
        string name = fileName;

        if (name.Contains(@"/"))
        {
            name = name.Replace(@"/", string.Empty);
        }

        if (name.Contains(@":"))
        {
            name = name.Replace(@":", string.Empty);
        }

        if (name.Contains(@"*"))
        {
            name = name.Replace(@"*", string.Empty);
        }

        if (name.Contains(@"?"))
        {
            name = name.Replace(@"?", string.Empty);
        }

        if (name.Contains(@"<"))
        {
            name = name.Replace(@"<", string.Empty);
        }

        if (name.Contains(@">"))
        {
            name = name.Replace(@">", string.Empty);
        }

        if (name.Contains(@"|"))
        {
            name = name.Replace(@"|", string.Empty);
        }

        if (name.Contains("\""))
        {
            name = name.Replace("\"", string.Empty);
        }

        if (name.Contains(@"\"))
        {
            name = name.Replace(@"\", string.Empty);
        }

        return name;
    }

    /// <summary>
    /// Regular saves ask before overwriting; the overload with quickSave set to true skips the
    /// prompt.
    /// </summary>
    public void SaveLevel(string savePath)
    {
        StartCoroutine(SaveLevelCorou(savePath, false));
    }

    public void SaveLevel(string savePath, bool quickSave)
    {
        StartCoroutine(SaveLevelCorou(savePath, quickSave));
    }

    /// <summary>
    /// Asks before overwriting an existing file unless quick saving, and No ends the coroutine
    /// without writing. The exported text is written in one call, and any exception is logged and
    /// reported as a save error. The outcome goes into the save panel list while that panel is
    /// open, otherwise into a notification; successes also record the contributor achievement.
    /// </summary>
    IEnumerator SaveLevelCorou(string savePath, bool quickSave)
    {
        bool overrided = false;
        FileInfo file = new FileInfo(savePath);

        if (file.Exists && !quickSave)
        {
            string advice = LocalizationManager.instance.GetLocalizedValue("confirmation_overw_advice");
            string question = LocalizationManager.instance.GetLocalizedValue("confirmation_overw_question");
            yield return StartCoroutine(Confirmation(advice, question));

            if (confirmationVariable == ConfirmAnswers.No)
            {
                overrided = false;
                confirmationVariable = ConfirmAnswers.Default;
                yield break;
            }

            overrided = true;
            confirmationVariable = ConfirmAnswers.Default;
        }

        bool error = false;

        try
        {
            File.WriteAllText(savePath, LevelLogic.ExportLevel(level));
            error = false;
        }
        catch (Exception e)
        {
            Debug.LogWarning(e.Message);
            error = true;
        }


        if (saveFilePanel.activeInHierarchy)
        {
            GameObject newOutcome = Instantiate(saveOutcomePrefab, saveOutcomeContainer);
            saveOutcomeText = newOutcome.GetComponentInChildren<Text>();

            // Each new outcome dims every line by 0.3 alpha, down to a floor of 0.1, so a line
            // goes 1, 0.7, 0.4, 0.1. The new line is dimmed too, but the color set below gives it
            // full alpha again.
            foreach (Text text in saveOutcomeContainer.GetComponentsInChildren<Text>())
            {
                text.color = new Color(text.color.r, text.color.g, text.color.b, Mathf.Clamp(text.color.a - 0.3f, 0.1f, 1));
            }

            if (!error && !overrided)
            {
                saveOutcomeText.text = LocalizationManager.instance.GetLocalizedValue("editor_save_success");
                SteamStats.Instance.SetAchv(SteamEnumAchv.API_achv_contributor);
                saveOutcomeText.color = Color.green;
            }
            else if (!error && overrided)
            {
                saveOutcomeText.text = LocalizationManager.instance.GetLocalizedValue("editor_overwrite_success");
                SteamStats.Instance.SetAchv(SteamEnumAchv.API_achv_contributor);
                saveOutcomeText.color = new Color(1f, 125f / 255f, 0f);
            }
            else
            {
                
                saveOutcomeText.text = LocalizationManager.instance.GetLocalizedValue("editor_save_error");
                saveOutcomeText.color = Color.red;
            }

            saveOutcomeContainer.GetComponent<RectTransform>().anchoredPosition = saveOutcomeContainer.GetComponent<RectTransform>().sizeDelta + new Vector2(0, 30);

            ReloadSaveAsButtons();
        }
        else
        {
            if (!error && !overrided)
            {
                NotificationManager.Instance.Notify(NotifColors._green, NotifSprites._tick, "<color=#33ff33ff>Level was saved successfully!\nName: </color>" + file.Name, 3);
                
            }
            else if (!error && overrided)
            {
                NotificationManager.Instance.Notify(NotifColors._orange, NotifSprites._tick, "<color=#ff9933ff>Level was overrided successfully!\nName: </color>" + file.Name, 3);
            }
            else
            {
                NotificationManager.Instance.Notify(NotifColors._red, NotifSprites._cross, "<color=#ff1a1aff>ERROR: Level could not be saved</color>", 3);
            }


        }
    }

    public void RemoveLevel(string savePath)
    {
        StartCoroutine(RemoveLevelCorou(savePath));
    }

    /// <summary>
    /// Asks before deleting when the file exists, then reports the result in red in the save panel
    /// list in either case. File.Delete raises no error for a missing file, so that case shows the
    /// success text.
    /// </summary>
    IEnumerator RemoveLevelCorou(string savePath)
    {
        FileInfo file = new FileInfo(savePath);

        if (file.Exists)
        {
            string advice = LocalizationManager.instance.GetLocalizedValue("confirmation_delete_advice");
            string question = LocalizationManager.instance.GetLocalizedValue("confirmation_delete_question");
            yield return StartCoroutine(Confirmation(advice, question));


            if (confirmationVariable == ConfirmAnswers.No)
            {
                confirmationVariable = ConfirmAnswers.Default;
                yield break;
            }

            confirmationVariable = ConfirmAnswers.Default;
        }

        bool error = false;

        try
        {
            File.Delete(savePath);
            error = false;
        }
        catch
        {
            error = true;
        }

        GameObject newOutcome = Instantiate(saveOutcomePrefab, saveOutcomeContainer);
        saveOutcomeText = newOutcome.GetComponentInChildren<Text>();

        foreach (Text text in saveOutcomeContainer.GetComponentsInChildren<Text>())
        {
            text.color = new Color(text.color.r, text.color.g, text.color.b, Mathf.Clamp(text.color.a - 0.3f, 0.1f, 1));
        }

        if (!error)
        {
            saveOutcomeText.text = LocalizationManager.instance.GetLocalizedValue("editor_remove_success");
            saveOutcomeText.color = Color.red;
        }
        else
        {
            saveOutcomeText.text = LocalizationManager.instance.GetLocalizedValue("editor_remove_error");
            saveOutcomeText.color = Color.red;
        }
        saveOutcomeContainer.GetComponent<RectTransform>().anchoredPosition = saveOutcomeContainer.GetComponent<RectTransform>().sizeDelta + new Vector2(0, 30);

        ReloadSaveAsButtons();
    }

    /// <summary>
    /// Refills the details panel from level and closes the save panel.
    /// </summary>
    public void SaveAsBackButton()
    {
        StartCoroutine(FillLevelDetailsPanel());
        SaveAsPanelSetActive(false);
    }

    public void SaveAsNewLevelButton()
    {
        StartCoroutine(SaveAsNewLevelButtonCorou());
    }

    /// <summary>
    /// A Yes reloads the current scene, and the answer is reset in either case.
    /// </summary>
    IEnumerator SaveAsNewLevelButtonCorou()
    {
        string advice = LocalizationManager.instance.GetLocalizedValue("confirmation_reload_advice");
        string question = LocalizationManager.instance.GetLocalizedValue("confirmation_reload_question");
        yield return StartCoroutine(Confirmation(advice, question));

        if (confirmationVariable == ConfirmAnswers.Yes)
        {
            Reload();
        }

        confirmationVariable = ConfirmAnswers.Default;
    }

    public void SaveAsExitButton()
    {
        StartCoroutine(SaveAsExitButtonCorou());
    }

    IEnumerator SaveAsExitButtonCorou()
    {
        string advice = LocalizationManager.instance.GetLocalizedValue("confirmation_exit_advice");
        string question = LocalizationManager.instance.GetLocalizedValue("confirmation_exit_question");
        yield return StartCoroutine(Confirmation(advice, question));

        if (confirmationVariable == ConfirmAnswers.Yes)
        {
            Exit();
        }


        confirmationVariable = ConfirmAnswers.Default;
    }

    /// <summary>
    /// Starts playback from the slider position. At slider 1 that equals the clip length, so
    /// playback starts 0.1 s before the end instead.
    /// </summary>
    public void ButtonPlay()
    {
        float aux = slider.value * ass.clip.length;

        if (aux < ass.clip.length)
        {
            ass.time = aux;
        }
        else
        {
            ass.time = aux - 0.1f;
        }

        Pause(false);
    }
    public void ButtonPause()
    {
        Pause(true);
    }

    /// <summary>
    /// true pauses the song and shows Play; false resumes it and shows Pause.
    /// </summary>
    public void Pause(bool active)
    {
        if (active)
        {
            playButton.SetActive(true);
            pauseButton.SetActive(false);
            ass.Pause();
        }
        else
        {
            playButton.SetActive(false);
            pauseButton.SetActive(true);
            ass.Play();
        }
    }








    /// <summary>
    /// Enemy type placed by lane clicks; 0 acts as an eraser in ButtonEditorEnemyPosition.
    /// </summary>
    public void ButtonEnemyType(int enemyType)
    {
        editorSelectedEnemyType = enemyType;
    }

    public void ButtonEnemyType_Selector(GameObject s)
    {
        DeactivateEnemySelectors();
        s.SetActive(true);
    }

    private void DeactivateEnemySelectors()
    {
        foreach (GameObject go in enemyTypeSelectors)
        {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// Toggles the selected enemy type on a lane of the selected tick. Another type with a nonzero
    /// selection is replaced; the same type, or selection 0, is removed, and a pulse left empty
    /// leaves pulseDic. An empty lane gets the selected type unless it is 0. With lane 2 holding
    /// type 3, selecting 3 clears it and selecting 1 makes it (2, 1). Only the first entry for a
    /// lane is handled.
    /// </summary>
    public void ButtonEditorEnemyPosition(int lane)
    {
        if (pulseDic.ContainsKey(editorSelectedTickNumber))
        {
            Pulse pulse = pulseDic[editorSelectedTickNumber];
            bool atLaneStuffHappened = false;

            for (int i = 0; i < pulse.pptList.Count; i++)
            {
                Vector2 v = pulse.pptList[i];

                if (Mathf.FloorToInt(v.x) == lane)
                {
                    if (editorSelectedEnemyType != 0 && editorSelectedEnemyType != Mathf.FloorToInt(v.y))
                    {
                        Vector2 newEnemy = new Vector2(lane, editorSelectedEnemyType);
                        pulse.pptList[i] = newEnemy;
                        atLaneStuffHappened = true;
                        break;
                    }
                    else
                    {
                        pulse.pptList.RemoveAt(i);
                        atLaneStuffHappened = true;

                        if (pulse.pptList.Count < 1)
                        {
                            pulse = null;
                        }
                        break;
                    }
                }
            }

            if (!atLaneStuffHappened && editorSelectedEnemyType != 0)
            {
                Vector2 newEnemy = new Vector2(lane, editorSelectedEnemyType);
                pulse.pptList.Add(newEnemy);
            }


            if (pulse != null)
            {
                pulseDic[editorSelectedTickNumber] = pulse;
            }
            else
            {
                pulseDic.Remove(editorSelectedTickNumber);
            }

        }
        else
        {
            if (editorSelectedEnemyType != 0)
            {
                Vector2 newEnemy = new Vector2(lane, editorSelectedEnemyType);
                List<Vector2> newVector2List = new List<Vector2>();
                newVector2List.Add(newEnemy);

                Pulse newPulse = new Pulse(editorSelectedTickNumber, newVector2List);
                pulseDic.Add(editorSelectedTickNumber, newPulse);
            }

        }


        if (pulseDic.ContainsKey(editorSelectedTickNumber))
        {
            editorSelectedPulse = pulseDic[editorSelectedTickNumber];
        }

        ReloadTick(editorSelectedTickNumber);
    }

    /// <summary>
    /// Copies level into the details panel with sounds muted and levelDetailsEditing set, holding
    /// both for one frame so that change callbacks fired by these writes are ignored. Empty strings
    /// are not written, so those fields keep their text, and difficulty _default leaves the
    /// dropdown alone.
    /// </summary>
    IEnumerator FillLevelDetailsPanel()
    {
        
        
        MenuSFX.Instance.SetMute(true);
        levelDetailsEditing = true;
        if (level.title != string.Empty)
        {
            levelDetailTitleInput.text = level.title;
        }

        if (level.author != string.Empty)
        {
            levelDetailAuthorInput.text = level.author;
        }


        if (level.songFile != string.Empty)
        {
            levelDetailSongFileName.text = level.songFile;
        }

        if (level.songName != string.Empty)
        {
            levelDetailSongNameInput.text = level.songName;
        }

        if (level.songArtist != string.Empty)
        {
            levelDetailArtistInput.text = level.songArtist;
        }

        levelDetailDuration.text = level.songDuration;
        levelDetailBPMInput.text = level.songBPM.ToString();
        levelDetailDelayInput.text = level.songBeatDelay.ToString();
        levelDetailOffsetInput.text = level.songBeatOffset.ToString();


        if (level.difficulty != LevelDifficulty._default)
        {
            if (level.difficulty == LevelDifficulty._easy)
            {
                levelDetailDifficultyInput.value = 0;
            }
            else if (level.difficulty == LevelDifficulty._medium)
            {
                levelDetailDifficultyInput.value = 1;
            }
            else if (level.difficulty == LevelDifficulty._hard)
            {
                levelDetailDifficultyInput.value = 2;
            }
        }


        // A cave speed of 0 leaves the slider as it is. Values outside 25 to 50 are reset to 30 in
        // the level too.
        if (level.caveSpeed != 0)
        {
            if (level.caveSpeed > 50 || level.caveSpeed < 25)
            {
                level.caveSpeed = 30;
            }

            levelDetailCaveSpeedSlider.value = level.caveSpeed;
            levelDetailCaveSpeedDescription.text = CaveSpeedDescription(level.caveSpeed);
            levelDetailCaveSpeedNumber.text = Mathf.Floor(level.caveSpeed).ToString();
        }

        // Stored indices switch their toggles on, and indices past the array are ignored. Toggles
        // not in the list are not switched off.
        if (level.caveTypes.Count > 0)
        {
            foreach (int c in level.caveTypes)
            {
                if (c < levelDetailCaveTypes.Length)
                {
                    levelDetailCaveTypes[c].isOn = true;
                }
            }
        }
        levelDetailCaveTypesButtonText.text = LocalizationManager.instance.GetLocalizedValue("editor_cavetypes");

        if (level.caveParticles.Count > 0)
        {
            foreach (int p in level.caveParticles)
            {
                if (p < levelDetailCaveParticles.Length)
                {
                    levelDetailCaveParticles[p].isOn = true;
                }
            }
        }
        levelDetailCaveParticlesButtonText.text = LocalizationManager.instance.GetLocalizedValue("editor_particles_selected") + level.caveParticles.Count;


        levelDetailSave.interactable = CheckLevelDetailsMissingParameters();
        yield return null;
        levelDetailsEditing = false;
        MenuSFX.Instance.SetMute(false);
    }

    /// <summary>
    /// Thresholds go in steps of 5: 37 gives Fast, 25 gives Slow, and anything below 25 gives
    /// Error.
    /// </summary>
    private string CaveSpeedDescription(float value)
    {
        if (value >= 45)
            return "Fastest";
        else if (value >= 40)
            return "Faster";
        else if (value >= 35)
            return "Fast";
        else if (value >= 30)
            return "Medium";
        else if (value >= 25)
            return "Slow";
        else return "Error";
    }

    /// <summary>
    /// Reacts only to user edits made while the panel is open and not being filled by code. A
    /// non-null message from SaveLevelDetailsIntoLevel is shown in red and the panel is refilled
    /// from level. Save is enabled only when nothing is missing.
    /// </summary>
    public void LevelDetailsInputOnValueChanged()
    {
        if (levelDetailsMenu.activeSelf && !levelDetailsEditing)
        {
            string error = SaveLevelDetailsIntoLevel();
            if(error != null)
            {
                NotificationManager.Instance.Notify(NotifColors._red, NotifSprites._cross, "<color=red>" + error + "</color>", 1);
                StartCoroutine(FillLevelDetailsPanel());
            }
            levelDetailSave.interactable = CheckLevelDetailsMissingParameters();
        }
    }

    /// <summary>
    /// Makes cave types single-choice by turning all toggles off and the clicked one on. Setting
    /// isOn fires this callback again, which the flag ignores; the details are then saved and the
    /// sub-panels closed.
    /// </summary>
    public void LevelDetailsInputCaveTypesOnValueChanged(int caveTypeListIndex)
    {
        if (!caveTypeTogglesEditing)
        {
            caveTypeTogglesEditing = true;
            MenuSFX.Instance.SetMute(true);

            foreach (Toggle toggle in levelDetailCaveTypes)
            {
                toggle.isOn = false;
            }

            levelDetailCaveTypes[caveTypeListIndex].isOn = true;
            LevelDetailsInputOnValueChanged();
            ButtonCloseCaveTypesAndParticles();

            MenuSFX.Instance.SetMute(false);
            caveTypeTogglesEditing = false;
        }
        
    }

    /// <summary>
    /// Snapshots the text details into levelLast, then copies the panel into level. An empty field
    /// leaves the level's value unchanged, though CheckLevelDetailsMissingParameters still reads
    /// the field as empty. BPM, delay and offset come from labels filled from integers and are read
    /// back with int.Parse.
    /// </summary>
    private string SaveLevelDetailsIntoLevel()
    {
        MenuSFX.Instance.SetMute(true);

        levelLast.fileName = level.fileName;
        levelLast.title = level.title;
        levelLast.author = level.author;
        levelLast.songFile = level.songFile;
        levelLast.songName = level.songName;
        levelLast.songArtist = level.songArtist;



        if (levelDetailTitleInput.text != string.Empty)
        {
            level.title = levelDetailTitleInput.text;
        }

        if (levelDetailAuthorInput.text != string.Empty)
        {
            level.author = levelDetailAuthorInput.text;
        }


        if (levelDetailSongFileName.text != string.Empty)
        {
            level.songFile = levelDetailSongFileName.text;
        }

        if (levelDetailSongNameInput.text != string.Empty)
        {
            level.songName = levelDetailSongNameInput.text;
        }

        if (levelDetailArtistInput.text != string.Empty)
        {
            level.songArtist = levelDetailArtistInput.text;
        }

        if (levelDetailDuration.text != string.Empty)
        {
            level.songDuration = levelDetailDuration.text;
        }

        if (levelDetailBPMInput.text != string.Empty)
        {
            level.songBPM = int.Parse(levelDetailBPMInput.text);
        }

        if (levelDetailDelayInput.text != string.Empty)
        {
            level.songBeatDelay = int.Parse(levelDetailDelayInput.text);
        }

        if (levelDetailOffsetInput.text != string.Empty)
        {
            level.songBeatOffset = int.Parse(levelDetailOffsetInput.text);
        }


        // Dropdown indices 0, 1 and 2 map to easy, medium and hard; any other index keeps the
        // current difficulty.
        if (levelDetailDifficultyInput.value == 0)
        {
            level.difficulty = LevelDifficulty._easy;
        }
        else if (levelDetailDifficultyInput.value == 1)
        {
            level.difficulty = LevelDifficulty._medium;
        }
        else if (levelDetailDifficultyInput.value == 2)
        {
            level.difficulty = LevelDifficulty._hard;
        }

        level.caveSpeed = levelDetailCaveSpeedSlider.value;
        levelDetailCaveSpeedDescription.text = CaveSpeedDescription(level.caveSpeed);
        levelDetailCaveSpeedNumber.text = level.caveSpeed.ToString();

        // Cave types and particles are stored as the indices of the toggles that are on.
        level.caveTypes.Clear();

        for (int i = 0; i < levelDetailCaveTypes.Length; i++)
        {
            if (levelDetailCaveTypes[i].isOn)
            {
                level.caveTypes.Add(i);
            }
        }
        levelDetailCaveTypesButtonText.text = LocalizationManager.instance.GetLocalizedValue("editor_cavetypes");

        level.caveParticles.Clear();

        for (int i = 0; i < levelDetailCaveParticles.Length; i++)
        {
            if (levelDetailCaveParticles[i].isOn)
            {
                level.caveParticles.Add(i);
            }
        }
        levelDetailCaveParticlesButtonText.text = LocalizationManager.instance.GetLocalizedValue("editor_particles_selected") + level.caveParticles.Count;
        MenuSFX.Instance.SetMute(false);


        return null;
    }

    /// <summary>
    /// Returns true when nothing is missing: all four text fields are non-empty, and at least one
    /// cave type and one particle are chosen.
    /// </summary>
    private bool CheckLevelDetailsMissingParameters()
    {

        if (levelDetailTitleInput.text != string.Empty && levelDetailAuthorInput.text != string.Empty && levelDetailSongNameInput.text != string.Empty && levelDetailArtistInput.text != string.Empty && level.caveTypes.Count > 0 && level.caveParticles.Count > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Opens the cave type list after switching on the stored types with the guard set, so those
    /// changes are not taken as a pick, and closes the particle list. A second press closes the
    /// cave type list.
    /// </summary>
    public void ButtonLevelDetailCaveTypes()
    {
        if (!levelDetailCaveTypesMenu.activeSelf)
        {
            MenuSFX.Instance.SetMute(true);
            caveTypeTogglesEditing = true;
            if (level.caveTypes.Count > 0)
            {
                foreach (int c in level.caveTypes)
                {
                    if (c < levelDetailCaveTypes.Length)
                    {
                        levelDetailCaveTypes[c].isOn = true;
                    }
                }
            }
            caveTypeTogglesEditing = false;
            MenuSFX.Instance.SetMute(false);

            if (levelDetailCaveParticlesMenu.activeSelf)
            {
                levelDetailCaveParticlesMenu.SetActive(false);
            }
            levelDetailCaveTypesMenu.SetActive(true);
            levelDetailSubPanelsCloserButton.SetActive(true);
        }
        else
        {
            levelDetailCaveTypesMenu.SetActive(false);
        }
    }

    /// <summary>
    /// Works like the cave type button for the particle list, but without the guard flag.
    /// </summary>
    public void ButtonLevelDetailCaveParticles()
    {
        if (!levelDetailCaveParticlesMenu.activeSelf)
        {
            MenuSFX.Instance.SetMute(true);
            if (level.caveParticles.Count > 0)
            {
                foreach (int p in level.caveParticles)
                {
                    if (p < levelDetailCaveParticles.Length)
                    {
                        levelDetailCaveParticles[p].isOn = true;
                    }
                }
            }
            MenuSFX.Instance.SetMute(false);

            if (levelDetailCaveTypesMenu.activeSelf)
            {
                levelDetailCaveTypesMenu.SetActive(false);
            }
            levelDetailCaveParticlesMenu.SetActive(true);
            levelDetailSubPanelsCloserButton.SetActive(true);
        }
        else
        {
            levelDetailCaveParticlesMenu.SetActive(false);
        }
    }

    public void ButtonCloseCaveTypesAndParticles()
    {
        levelDetailCaveParticlesMenu.SetActive(false);
        levelDetailCaveTypesMenu.SetActive(false);
        levelDetailSubPanelsCloserButton.SetActive(false);
    }

    /// <summary>
    /// Leaves the details panel without writing a file; the level object keeps whatever the fields
    /// already changed.
    /// </summary>
    public void ButtonLevelDetailBack()
    {

        levelDetailsMenu.SetActive(false);
        levelDetailCaveTypesMenu.SetActive(false);
        levelDetailCaveParticlesMenu.SetActive(false);

        TopLeftButtonsSetActive(true);
        EditorSetActive(true);
    }

    public void ButtonLevelDetailSave()
    {
        SaveAsPanelSetActive(true);
    }
}
