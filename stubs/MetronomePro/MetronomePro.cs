// Replacement for the MetronomePro asset: turns the song's BPM and offset into tick times and, while
// playing, follows the song AudioSource's time, raising one event per tick (and per half beat) it crosses.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MetronomePro : MonoBehaviour
{
    [Header("Variables")]
    public bool active;
    /// <summary>When true, each tick clicks on metronomeAudioSource (highClip on a measure's first step, else lowClip).</summary>
    public bool metronomeSound;

    public AudioSource metronomeAudioSource;
    public AudioClip highClip;
    public AudioClip lowClip;
    /// <summary>The song the ticks follow; the AudioSource on this object when not set.</summary>
    public AudioSource songAudioSource;

    [Header("Metronome (overridden by the song data)")]
    public double Bpm = 140;
    public double OffsetMS = 0;
    public int Step = 4;

    /// <summary>Index in songTickTimes of the next tick to raise (so also the ticks raised since the start).</summary>
    public int CurrentTick;
    /// <summary>Step (1..Step) and measure (from 1) of the last tick raised.</summary>
    public int CurrentStep = 4;
    public int CurrentMeasure;

    /// <summary>Seconds between ticks: 60 / Bpm.</summary>
    public double interval;
    /// <summary>Song times (s) of the ticks: offset, offset + interval, ... (as many as interval * i fits in the clip).</summary>
    public List<double> songTickTimes = new List<double>();

    // Events, in song order: onTick on every tick, then onOddTick on ticks number 1, 3, 5... or onEvenTick
    // on ticks number 2, 4, 6... (the first tick is number 1); onHalfTick halfway between a tick and the next.
    [Header("Events")]
    public UnityEvent onTick = new UnityEvent();
    public UnityEvent onEvenTick = new UnityEvent();
    public UnityEvent onOddTick = new UnityEvent();
    public UnityEvent onHalfTick = new UnityEvent();

    int halfTick;        // index of the tick whose half beat comes next
    double lastTime;
    const double Epsilon = 1e-4;

    AudioSource Song()
    {
        if (songAudioSource == null) songAudioSource = GetComponent<AudioSource>();
        return songAudioSource;
    }

    /// <summary>interval = 60 / Bpm; songTickTimes = OffsetMS / 1000 + interval * i for every i with interval * i within the clip.</summary>
    public void CalculateIntervals()
    {
        songTickTimes.Clear();
        interval = Bpm > 0 ? 60.0 / Bpm : 0;
        AudioSource song = Song();
        if (song == null || song.clip == null)
        {
            Debug.LogWarning("There isn't an Audio Clip assigned in the Player.");
            return;
        }
        if (interval <= 0) return;
        double length = song.clip.length, offset = OffsetMS / 1000.0;
        for (int i = 0; interval * i <= length; i++) songTickTimes.Add(offset + interval * i);
    }

    /// <summary>Starts following the song; with reset, the ticks are calculated anew from the current Bpm/OffsetMS and the song's position.</summary>
    public void Play(bool reset)
    {
        AudioSource song = Song();
        if (reset || songTickTimes.Count == 0)
        {
            CalculateIntervals();
            Sync(song != null ? song.time : 0);
        }
        active = true;
    }

    public void Pause() { active = false; }

    public void Stop()
    {
        active = false;
        CurrentTick = 0;
        halfTick = 0;
        CurrentStep = Step;
        CurrentMeasure = 0;
        lastTime = 0;
    }

    /// <summary>Points the next tick and half beat at the first ones at or after the given song time.</summary>
    void Sync(double now)
    {
        CurrentTick = songTickTimes.Count;
        for (int i = 0; i < songTickTimes.Count; i++)
            if (songTickTimes[i] > now - Epsilon) { CurrentTick = i; break; }
        halfTick = songTickTimes.Count;
        for (int i = 0; i < songTickTimes.Count; i++)
            if (songTickTimes[i] + interval / 2 > now - Epsilon) { halfTick = i; break; }
        lastTime = now;
    }

    void Update()
    {
        if (!active) return;
        AudioSource song = Song();
        if (song == null || !song.isPlaying) return;
        double now = song.time;
        if (now < lastTime - 0.05) Sync(now);    // the song looped or was moved back
        lastTime = now;
        while (active)
        {
            double tick = CurrentTick < songTickTimes.Count ? songTickTimes[CurrentTick] : double.MaxValue;
            double half = halfTick < songTickTimes.Count ? songTickTimes[halfTick] + interval / 2 : double.MaxValue;
            if (Math.Min(tick, half) > now + Epsilon) break;
            if (tick <= half) RaiseTick();
            else { halfTick++; onHalfTick.Invoke(); }
        }
    }

    void RaiseTick()
    {
        int index = CurrentTick++;
        int step = Step > 0 ? Step : 4;
        CurrentStep = index % step + 1;
        CurrentMeasure = index / step + 1;
        if (metronomeSound && metronomeAudioSource != null)
        {
            AudioClip click = CurrentStep == 1 && highClip != null ? highClip : lowClip != null ? lowClip : highClip;
            if (click != null) metronomeAudioSource.PlayOneShot(click);
        }
        onTick.Invoke();
        if ((index + 1) % 2 == 0) onEvenTick.Invoke(); else onOddTick.Invoke();
    }
}
