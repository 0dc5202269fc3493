/*
 * Shows tutorial captions timed to the game's beat. Start picks the caption list for the current
 * tutorial level type and subscribes TickCounter to GameManager.beat1. Each beat advances a tick
 * count, and when it reaches the next caption's tick a coroutine pauses the game, fades the panel
 * in and types the localized text with realtime delays. The coroutine then waits for E or Submit
 * before fading out and unpausing. The ePressed flag is shared by Update, the typing loop and
 * every fade, so one press skips whichever stage is running. All beat, controller and level-end
 * subscriptions are dropped when ScoreManager.OnLevelEnd fires.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CaptionSystem : MonoBehaviour
{

    /// <summary>
    /// One caption entry: tick is the beat count at which it appears, and text is a localization
    /// key rather than the shown text.
    /// </summary>
    [System.Serializable]
    public struct Caption
    {
        public string title;
        /// <summary>
        /// Captions fire strictly in list order, and currentTick only grows. A tick not greater
        /// than the previous caption's tick is therefore never matched, and every caption after it
        /// is blocked too.
        /// </summary>
        public int tick;
        public Sprite image;
        [TextArea(3, 15)]
        public string text;
    }

    [Header("Dependencies")]
    [SerializeField] private PauseMenuManager pauseManager;
    [SerializeField] private ScoreManager scoreManager;
    [SerializeField] private PlayerController playerController;
    /// <summary>
    /// Plays the level song while a caption is open and is stopped when the caption closes.
    /// </summary>
    [SerializeField] private AudioSource ass;
    [SerializeField] private GameObject mainPanel;
    [SerializeField] private CanvasGroup background;
    [SerializeField] private CanvasGroup imageAndTextPanel;
    [SerializeField] private Text captionTitle;
    [SerializeField] private Image captionImage;
    [SerializeField] private Text captionText;
    [SerializeField] private CanvasGroup continuePanel;
    [SerializeField] private Text continueText;
    [Header("Variables")]
    [SerializeField] private float characterPrintDelay;
    [SerializeField] private float lineJumpPrintDelay;
    [SerializeField] private float modifiedWordPrintDelay;
    [Space(5)]
    [SerializeField] private int tutoEnemiesTickActivateSpecialAttack;

    /// <summary>
    /// True for the whole time a caption coroutine runs, from the pause until the unpause.
    /// </summary>
    [HideInInspector] public bool active;

    [Space(5)]
    [SerializeField] private List<Caption> tutorial_control = new List<Caption>();
    [SerializeField] private List<Caption> tutorial_enemies = new List<Caption>();

    private LevelType currentLevelType;

    private List<Caption> currentCapList = new List<Caption>();

    /// <summary>
    /// Index in currentCapList of the next caption to launch.
    /// </summary>
    private int captionCounter;

    private int currentTick;
    /// <summary>
    /// Copy of the tick of currentCapList[captionCounter], so TickCounter needs only one comparison
    /// per beat.
    /// </summary>
    private int nextCaptionTick;

    /// <summary>
    /// Set by Update on a press and cleared by whoever consumes it (the typing loop, a fade or the
    /// close wait).
    /// </summary>
    private bool ePressed;
    /// <summary>
    /// Gate for Update, so presses made while no caption is waiting for input are ignored.
    /// </summary>
    private bool waitingForE;

    private void Start()
    {
        mainPanel.SetActive(false);
        active = false;
        // Only the two tutorial level types load captions. Any other level leaves currentCapList
        // empty, so the Count check below skips every subscription.
        if(GameManager.actualLevel.type == LevelType._tutorial_control)
        {
            currentCapList = tutorial_control;
            Debug.Log("Suscribo DisableShootingSpecialAttack a OnShipSpawned");
            // The spawn handlers remove themselves, so the restriction is applied only to the
            // first ship spawned after Start.
            playerController.OnShipSpawned += DisableShipShootingAndSpeciaAttack;
            currentLevelType = LevelType._tutorial_control;
        }
        else if(GameManager.actualLevel.type == LevelType._tutorial_enemies)
        {
            currentCapList = tutorial_enemies;
            playerController.OnShipSpawned += DisableShipSpeciaAttack;
            currentLevelType = LevelType._tutorial_enemies;
        }
        if (currentCapList.Count > 0)
        {
            GameManager.beat1 += TickCounter;
			InputControl.OnControllerChanged += ControllerCheck;
			ScoreManager.OnLevelEnd += UnsuscribeStuff;
            // Reading index 0 is safe only because of the Count check above.
            nextCaptionTick = currentCapList[0].tick;
        }
        // With a duration of 0 the fade loop never runs, so each group's alpha is set to 0 at
        // once, before the first frame.
        StartCoroutine(FadeCanvasGroup(background, 0, 0));
        StartCoroutine(FadeCanvasGroup(imageAndTextPanel, 0, 0));
        StartCoroutine(FadeCanvasGroup(continuePanel, 0, 0));
    }

    private void Update()
    {
        // Submit is accepted alongside E, so controller users can advance captions too.
        if (Input.GetKeyDown(KeyCode.E) || Input.GetButtonDown("Submit"))
        {
            if (waitingForE)
            {
                ePressed = true;
            }
        }
    }

    private void TickCounter()
    {
        // The control tutorial has no per-beat action here.
        if(currentLevelType == LevelType._tutorial_control)
        {

        }
        else if(currentLevelType == LevelType._tutorial_enemies)
        {
            // An equality check, so this fires on a single beat only.
            if (currentTick == tutoEnemiesTickActivateSpecialAttack)
            {
                EnableShipShootingAndSpeciaAttack();
            }
        }
            
        // Example with ticks 4 and 20: at beat 4 index 0 launches and nextCaptionTick becomes 20.
        // At beat 20 index 1 launches, captionCounter becomes 2 and nextCaptionTick stays 20,
        // which currentTick then passes, so no more captions fire.
        if(currentTick == nextCaptionTick)
        {
            LaunchCaption(currentCapList[captionCounter]);
            captionCounter++;
            if(captionCounter < currentCapList.Count)
            {
                nextCaptionTick = currentCapList[captionCounter].tick;
            }
        }
        // Incremented after the checks, so the first beat is tick 0.
        currentTick++;
    }

    /// <summary>
    /// Also removes itself from OnLevelEnd, so it runs once per subscription.
    /// </summary>
    private void UnsuscribeStuff()
	{
		GameManager.beat1 -= TickCounter;
		InputControl.OnControllerChanged -= ControllerCheck;
		ScoreManager.OnLevelEnd -= UnsuscribeStuff;
	}

    private void DisableShipShootingAndSpeciaAttack()
    {
        playerController.playerShip.canShoot = false;
        playerController.playerShip.canSpecialAttack = false;
        playerController.OnShipSpawned -= DisableShipShootingAndSpeciaAttack;
    }

    private void DisableShipSpeciaAttack()
    {
        playerController.playerShip.canSpecialAttack = false;
        playerController.OnShipSpawned -= DisableShipSpeciaAttack;
    }

    private void EnableShipShootingAndSpeciaAttack()
    {
        playerController.playerShip.canShoot = true;
        playerController.playerShip.canSpecialAttack = true;
    }

    private void ControllerCheck()
    {
        // Reads the current input state and passes it to the overload.
        ControllerCheck(InputControl.Instance.GetInputState());
    }
    /// <summary>
    /// Only the Controller and Mouse states change the prompt. Any other state keeps the previous
    /// text.
    /// </summary>
    private void ControllerCheck(eInputState state)
    {
		if( state == eInputState.Controller)
		{
		  	continueText.text = LocalizationManager.instance.GetLocalizedValue ("caption_pressA");
		}
		else if(state == eInputState.Mouse)
		{
            continueText.text = LocalizationManager.instance.GetLocalizedValue("caption_pressE");
        }
	}

    public void LaunchCaption(Caption cap)
    {
        StartCoroutine(LaunchCaptionCorou(cap));
    }
    private IEnumerator LaunchCaptionCorou(Caption cap)
    {
        // Every wait below uses realtime or unscaled time, so the sequence keeps running whatever
        // Time.timeScale the pause sets.
        pauseManager.Pause(true, false);
        active = true;
        mainPanel.SetActive(true);

        PlayAudio();
        captionText.text = string.Empty;
        captionTitle.text = cap.title;
        captionImage.sprite = cap.image;
        string toWrite = LocalizationManager.instance.GetLocalizedValue(cap.text);
        yield return FadeCanvasGroup(background, 1, 0.3f);
        yield return FadeCanvasGroup(imageAndTextPanel, 1, 0.3f);

        yield return new WaitForSecondsRealtime(0.5f);

        waitingForE = true;
        int textLenght = toWrite.Length;

        int counter = 0;
        while (counter < textLenght && !ePressed)
        {
            char x = toWrite[counter];
            // A '<' starts a rich-text tag pair. Characters are copied up to and including the
            // second '>' and printed in one step, so a tag is never shown half-typed. For example,
            // "<b>hi</b>" finds '>' at offsets 2 and 8 and appends all 9 characters. The text must
            // contain two '>' after each '<', or the index runs past the end.
            if (x == '<')
            {
                string wordWithModifier = string.Empty + x;
                int numberOfMenork = 0;
                int counter2 = 1;
                while (numberOfMenork < 2)
                {
                    char a = toWrite[counter + counter2];
                    if (a == '>')
                    {
                        numberOfMenork++;
                    }
                    wordWithModifier += a;
                    counter2++;
                }

                captionText.text += wordWithModifier;
                yield return new WaitForSecondsRealtime(modifiedWordPrintDelay);
                // The copied string starts with the '<' itself, so its length moves counter past
                // the whole tag pair.
                counter += wordWithModifier.Length;
            }
            else if (x == '\n')
            {
                captionText.text += x;
                yield return new WaitForSecondsRealtime(lineJumpPrintDelay);
                counter++;
            }
            else
            {
                captionText.text += x;
                yield return new WaitForSecondsRealtime(characterPrintDelay);
                counter++;
            }


        }
        // Replaces any partial output with the complete text, whether or not typing was skipped.
        captionText.text = toWrite;
        // Clears the press that skipped the typing, so it does not also dismiss the caption.
        if (ePressed)
        {
            ePressed = false;
        }
        ControllerCheck();

        yield return new WaitForSecondsRealtime(0.3f);
        // The prompt fade runs alongside the wait loop below. Its handle is kept so it can be
        // stopped before the fade-out starts.
        Coroutine temp = StartCoroutine(FadeCanvasGroup(continuePanel, 1, 0.3f));

        while (!ePressed)
        {
            yield return null;
        }

        if (temp != null)
        {
            StopCoroutine(temp);
        }
        // FadeCanvasGroup clears ePressed when it starts, so the press that closed the caption
        // does not skip this fade.
        yield return FadeCanvasGroup(continuePanel, 0, 0.3f);
        if (ePressed)
        {
            ePressed = false;
        }
        waitingForE = false;
        yield return FadeCanvasGroup(imageAndTextPanel, 0, 0.3f);
        yield return FadeCanvasGroup(background, 0, 0.3f);
        mainPanel.SetActive(false);
        StopAudio();
        active = false;
        // Reverses the Pause call made at the start of the coroutine.
        pauseManager.Pause(false);
    }


    /// <summary>
    /// Changes alpha linearly with unscaled time: alpha = init - clamp(t/duration) * (init -
    /// target). For example, init 1, target 0 and duration 0.3 give 0.5 after 0.15 s. ePressed is
    /// cleared on entry, so only a press made during the fade ends it early.
    /// </summary>
    private IEnumerator FadeCanvasGroup(CanvasGroup cg, float alphaTarget, float duration)
    {
        float counter = 0;
        float completion = 0;
        float alphaInit = cg.alpha;
        float alphaDif = alphaInit - alphaTarget;
        ePressed = false;
        if (alphaDif != 0)
        {
            while (counter < duration && !ePressed)
            {
                counter += (Time.unscaledDeltaTime);
                completion = counter / duration;
                cg.alpha = -Mathf.Clamp(completion, 0, 1) * alphaDif + alphaInit;
                yield return null;
            }
        }
        else
        {
            Debug.Log("Fade failed: initial alpha equal to target");
        }
        // Sets the exact target after a skip or when the loop finishes between frames.
        cg.alpha = alphaTarget;

        if (ePressed)
        {
            ePressed = false;
            Debug.Log("Fade Skipped");
        }
    }
    private void PlayAudio()
    {
        ass.clip = GameManager.actualLevel.song;
		// Starts the song at a random point between 10% and 60% of its length.
		float ramdomTime = UnityEngine.Random.Range (0.1f, 0.6f);
		ass.time = ramdomTime * ass.clip.length;
        // PlayerPrefs.GetFloat returns 0 for a missing key, so the caption audio is silent until
        // both volumes have been saved.
        ass.volume = PlayerPrefs.GetFloat ("MasterVolume") * PlayerPrefs.GetFloat ("MusicVolume") * 0.15f;
		ass.Play();
    }
    private void StopAudio()
    {
        ass.Stop();
    }
}
