/*
 * Plays menu music through a metronome-driven AudioSource and exposes its spectrum for
 * visualisers. Play and PlayRandom stop any running fade and end timer. FadeTo then ramps the
 * volume down, swaps the clip, BPM and offset, restarts playback and ramps back up, while
 * SongEndTrigger picks another random song once the clip has run out. FadeOut fades over a fixed
 * time and stops playback. A repeating UpdateVolume applies the saved volume settings, except
 * while a fade owns the volume as signalled by updateVolume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NowPlaying : MonoBehaviour
{
    [Header("Dependencies")]
    [SerializeField] MetronomePro_Player metronome_Player = null;
    [SerializeField] MetronomePro metronome = null;
    [SerializeField] AudioSource assMetronome = null;
    [Header("Variables")]
    [SerializeField] float fadeSpeed = 0;

    [Header("Lists")]
    public List<BufferedSong> playeableSongs = new List<BufferedSong>();
    /// <summary>
    /// Filled every frame by GetSpectrumData with 512 bins from the music source; other components
    /// read it directly.
    /// </summary>
    [HideInInspector] public float[] samples = new float[512];

    Coroutine currentFadeTo;
    Coroutine currentSongEndTrigger;
    /// <summary>
    /// Current fade level from 0 to 1. It is kept between FadeTo runs, so an interrupted fade
    /// resumes from the level it reached.
    /// </summary>
    float fading;

    // avoid overwriting assMetronome.volume by fade corou 
    private bool updateVolume;

    void Start()
    {
        updateVolume = true;
        // The saved volume is reapplied every 0.2 seconds, starting immediately.
        InvokeRepeating("UpdateVolume", 0f, 0.2f);   
    }
    
    void Update()
    {
        assMetronome.GetSpectrumData(samples, 0, FFTWindow.Hamming);
    }

    public void PlayRandom()
    {
        // Random.Range with ints excludes the upper bound, so every index can be picked; the list
        // must not be empty.
        BufferedSong song = playeableSongs[Random.Range(0, playeableSongs.Count)];
        Play(song);  
    }

    public void Play(BufferedSong bs)
    {
        if (currentFadeTo != null)
        {
            StopCoroutine(currentFadeTo);
        }

        if (currentSongEndTrigger != null)
        {
            StopCoroutine(currentSongEndTrigger);
        }

        currentFadeTo = StartCoroutine(FadeTo(bs.songBPM, (float)bs.songOffset, bs.song));
        currentSongEndTrigger = StartCoroutine(SongEndTrigger(bs.song.length));
        
    }

    IEnumerator FadeTo(float bpm, float offsetMs, AudioClip clip)
    {
        // The target volume is the product of the master and music settings, read once when the
        // fade starts.
        float vol = PlayerPrefs.GetFloat("MasterVolume") * PlayerPrefs.GetFloat("MusicVolume");
        updateVolume = false;
        // fading changes by fadeSpeed each frame, not each second; with fadeSpeed 0.05, each
        // direction takes 20 frames.
        while (fading > 0)
        {
            fading -= fadeSpeed;
            if (fading < 0)
            {
                fading = 0;
            }
            assMetronome.volume = vol * fading;
            yield return null;
        }

        metronome_Player.StopSong();
        
        
        metronome.Bpm = bpm;
        metronome.OffsetMS = offsetMs;
        assMetronome.clip = clip;

        yield return null;

        metronome_Player.PlaySong(true);
        

        while (fading < 1)
        {
            fading += fadeSpeed;
            if (fading > 1)
            {
                fading = 1;
            }
            assMetronome.volume = vol * fading;
            yield return null;
        }

        updateVolume = true;
    }

    public void FadeOut(float fadeSoundDuration)
    {
        if (currentFadeTo != null)
        {
            StopCoroutine(currentFadeTo);
        }

        // The faded-out song does not lead on to the next one.
        if (currentSongEndTrigger != null)
        {
            StopCoroutine(currentSongEndTrigger);
        }

        currentFadeTo = StartCoroutine(FadeOutCorou(fadeSoundDuration));
    }

    IEnumerator FadeOutCorou(float fadeSoundDuration)
    {
        float vol = PlayerPrefs.GetFloat("MasterVolume") * PlayerPrefs.GetFloat("MusicVolume");
        updateVolume = false;

        float counter = 0;
        // A time-based linear fade: halfway through the duration the volume is half the saved
        // level. A duration of zero or less skips straight to stopping.
        while(counter < fadeSoundDuration)
        {
            counter += Time.deltaTime;
            if(counter > fadeSoundDuration)
            {
                counter = fadeSoundDuration;
            }
            assMetronome.volume = vol * (1 - counter / fadeSoundDuration);
            yield return null;
        }

        metronome.Bpm = 0;
        metronome.OffsetMS = 0;
        
        updateVolume = true;

        metronome_Player.StopSong();
    }

    void UpdateVolume()
    {
        if (updateVolume)
        {
            assMetronome.volume = PlayerPrefs.GetFloat("MasterVolume") * PlayerPrefs.GetFloat("MusicVolume");
        }
    }

    IEnumerator SongEndTrigger(float songLength)
    {
        float counter = 0;
        // Waits until two seconds past the clip length, measured in game time, so the next random
        // song starts after a short gap.
        while(counter < (songLength + 02.00f))
        {
            counter += Time.deltaTime;
            yield return null;
        }
        if(counter >= songLength)
        {
            PlayRandom();
        }
    }
}
