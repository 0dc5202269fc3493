/*
 * Plays UI feedback clips through one AudioSource, kept as a single instance that survives scene
 * loads. Highlight and select events share one clip and remember the last control, so a control
 * that was hovered does not sound again when it is selected. Every request goes through
 * PlayOneShot, which applies the saved volume settings and drops the request while muted, during
 * the first three seconds, or while an earlier request from the same frame is still pending.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class MenuSFX : MonoBehaviour {

	public static MenuSFX Instance { get; private set; }
	private static bool mute = false;

    [SerializeField] private AudioSource audioSource = null;

    [SerializeField] private AudioClip highlight = null, toggle = null, button = null;

    private Selectable lastHighlighted;

    private bool alreadyPlaying = false;
	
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

    void Start()
    {
        audioSource.volume = 0f;
        SetMute(false);
    }
	
	void SetVolume()
	{
        // Missing keys read as 0, so effects stay silent until both values are saved; for example,
        // 0.8 master × 0.5 effects gives a volume of 0.4.
        Instance.audioSource.volume = PlayerPrefs.GetFloat("MasterVolume") * PlayerPrefs.GetFloat("EffectsVolume");
    }
	
	#region Public Methods
	public void SetMute(bool active){
		mute = active;
	}
	//Highlight sound
	public void HighlightSound(Selectable s)
    {
        if (s.interactable)
        {
            lastHighlighted = s;
            PlayOneShot(highlight);
        }
	}
	
	//Select sound
	public void SelectSound(Selectable s)
    {
        if (lastHighlighted != s)
        {
            lastHighlighted = s;
            PlayOneShot(highlight);
        }
	}
	
	//Toggle sound
	public void ToggleSound(Selectable s)
	{
		PlayOneShot(toggle);
	}

	//Button sound
	public void ButtonSound(Selectable s)
	{
		PlayOneShot(button);
    }
	#endregion

    #region Protected Methods
    void PlayOneShot(AudioClip audio)
    {
        if (!alreadyPlaying && Time.time > 3 && !mute)
        {
            alreadyPlaying = true;
            SetVolume();
            Instance.audioSource.PlayOneShot(audio);
        }

        // The reset runs on a later frame at the earliest, so when several calls arrive in one
        // frame only the first clip plays.
        Invoke("Counter", 0.001f);
    }
    void Counter()
    {
        alreadyPlaying = false;
    }
    #endregion
}
