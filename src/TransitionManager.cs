/*
 * Runs scene changes behind a fading loading screen that shows a random localized tip, kept as one
 * persistent instance on its parent object. Transition starts TransitionCoroutine. The coroutine
 * fades the screen in, loads the scene asynchronously with activation held, activates it, waits
 * for the scene-change hook to set transittion, raises OnTransitionEnd and fades out.
 * isTransitioning blocks new requests for the whole run. canQueue is open only from activation to
 * the end, and it lets a single request wait in QueueTransition until the current run finishes.
 * All waits use real time, so transitions still run when Time.timeScale is 0.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class TransitionManager : MonoBehaviour {

    #region Singleton
	public static TransitionManager Instance { get; private set; }

	void Awake()
	{
		if (Instance == null)
		{
			// The parent object is kept or destroyed, so the manager's whole canvas hierarchy
			// persists or goes with it.
			DontDestroyOnLoad(transform.parent);
			Instance = this;
		}
		else
		{
			Destroy(transform.parent.gameObject);
		}
    }
    #endregion

    #region Structures

    [System.Serializable]
    public struct Tip
    {
        [TextArea(3,10)] public string tip;
        public Sprite img;
    }

    #endregion

    #region Potential Events

    public static VoidEvent OnTransitionEnd;
    public static VoidEvent OnTransitionStart;

    #endregion

    #region Variables

    [Header("Dependencies")]
    [SerializeField] private CanvasGroup canvasGroup = null;
    [SerializeField] private CanvasGroup blackScreen = null;
    [SerializeField] private GameObject visual = null;
    [SerializeField] private Image tipImage = null;
    [SerializeField] private Text tipText = null;
    public List<Tip> Tips = new List<Tip>();
    [SerializeField] private GameObject squaresPanel = null;
    [Header("Variables")]

    [SerializeField] private float fadeSoundDuration = 0f;
    [SerializeField] private float overtimeDuration;

    public static bool transittion = false; // Work around for valiable last scene on oppons

    public static bool isTransitioning = false;

    private bool canQueue = false;

    #endregion

    #region Frame Methods
    private void Start()
    {
        // Both handlers run on every active-scene change. The local handler is what tells the
        // coroutine that activation happened.
        SceneManager.activeSceneChanged += ObjectPooler.OnSceneChange;
        SceneManager.activeSceneChanged += OnSceneChange;
        transittion = false;

        visual.SetActive(true);
        // A zero duration snaps both groups straight to transparent.
        StartCoroutine(FadeCanvasGroup(canvasGroup, 0f, 0f));
        StartCoroutine(FadeCanvasGroup(blackScreen, 0f, 0f));
    }

    #endregion

    #region Public Methods

    private void OnSceneChange(Scene current, Scene next)
    {
        transittion = true;
    }

    public void Transition(string scene)
	{
        if (!isTransitioning)
        {
            isTransitioning = true;

            // Random.Range with ints excludes the upper bound, so the index runs from 0 to
            // Count-1.
            int tipInt = Random.Range(0, Tips.Count);
            tipText.text = LocalizationManager.instance.GetLocalizedValue(Tips[tipInt].tip);
            tipImage.sprite = Tips[tipInt].img;

            StartCoroutine(TransitionCoroutine(scene));
            FadeVolume();

            if (OnTransitionStart != null)
            {
                OnTransitionStart();
            }
        }
        else if (canQueue)
        {
            // A request that arrives during the queue window starts a waiter. The waiter closes
            // the window, so any later requests are dropped.
            StartCoroutine(QueueTransition(scene));

        }
    }

    private void FadeVolume()
    {
        // Frades volume
        if (FindObjectOfType<NowPlaying>())
        {
            // Music from NowPlaying is faded if it exists; the pause menu's fade is used only when
            // there is no NowPlaying.
            FindObjectOfType<NowPlaying>().FadeOut(fadeSoundDuration);
        }
        else if (FindObjectOfType<PauseMenuManager>())
        {
            FindObjectOfType<PauseMenuManager>().FadeOutVol(fadeSoundDuration);
        }
    }
    private IEnumerator QueueTransition(string scene)
    {
        canQueue = false;

        // Polls once per frame. Once the current run clears isTransitioning, the queued scene goes
        // through the normal path.
        while (isTransitioning)
        {
            yield return null;
        }

        Transition(scene);
    }

    private IEnumerator TransitionCoroutine(string scene)
	{
        // Cleared here so that a scene change from before this run cannot satisfy the later wait.
        transittion = false; //For Multiplayer in case we exit without finihing current transition

        Debug.Log("Transition to: " + scene);

        // Start UI animation
        StartCoroutine(FadeCanvasGroup(blackScreen, 1f, 0.5f));
        // The black screen reaches full opacity in 0.5 s and the tip canvas in 1 s, and the 1 s
        // wait below covers both.
        StartCoroutine(FadeCanvasGroup(canvasGroup, 1f, 1f));
        squaresPanel.GetComponent<Animator>().SetTrigger("Play");

        // We set this timer to do this animation perfectly
        yield return new WaitForSecondsRealtime(1);

        //Load next scene
        AsyncOperation async = SceneManager.LoadSceneAsync(scene);
        // With activation held, Unity stops progress at 0.9, so reaching that value means loading
        // is done.
        async.allowSceneActivation = false;

        // Loadscceen when the game is finished loading
        while (async.progress < 0.9f)
        {
            yield return null;
        }

        // Time scale and physics step are set back to 1 and 0.02 before the new scene is
        // activated.
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;

        yield return new WaitForSecondsRealtime(overtimeDuration);

        async.allowSceneActivation = true;
        // From here until the end of the run, a new request is queued instead of dropped.
        canQueue = true;
        Debug.Log("Transition scene changed");

        // Wait for OnSceneChange
        while (!transittion)
        {
            Debug.Log("Waiting for scene to load");
            yield return new WaitForSecondsRealtime(0.1f);
        }

        // Loaded scene gets executed after this
        // We use this time too for show loadscreen
        yield return new WaitForSecondsRealtime(1);

        // Invoke OnTransitionEnd
        if (OnTransitionEnd != null)
        {
            OnTransitionEnd();
        }

        // Animate everything
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;
        squaresPanel.GetComponent<Animator>().SetTrigger("Stop");
        // On exit the order is reversed: the tip canvas clears in 0.5 s and the black screen in 1
        // s.
        StartCoroutine(FadeCanvasGroup(blackScreen, 0f, 1f));
        StartCoroutine(FadeCanvasGroup(canvasGroup, 0f, 0.5f));

        // Reset variables
        yield return new WaitForSecondsRealtime(1);

        canQueue = false;
        // Cleared last, after the fades finish, so a queued transition starts only on a fully
        // cleared screen.
        isTransitioning = false;
    }

    IEnumerator FadeCanvasGroup(CanvasGroup cg, float alphaTarget, float duration)
    {
        float counter = 0;
        float completion = 0;
        float alphaInit = cg.alpha;
        float alphaDif = alphaInit - alphaTarget;

        if (alphaDif != 0)
        {
            while (counter < duration)
            {
                counter += Time.unscaledDeltaTime;
                completion = counter / duration;
                // A linear fade from the starting alpha. For example, fading from 0 to 1 over 0.5
                // s gives alphaDif = -1; after 0.25 s completion is 0.5, so alpha = -0.5·(-1) + 0
                // = 0.5.
                cg.alpha = (-Mathf.Clamp(completion, 0f, 1f) * alphaDif) + alphaInit;
                yield return null;
            }
        }
        else
        {
            Debug.Log("Fade failed: initial alpha equal to target");
        }

        // Setting the target at the end covers any overshoot from the last frame, and it also
        // handles a zero duration or an alpha already equal to the target.
        cg.alpha = alphaTarget;
    }

    #endregion
}
