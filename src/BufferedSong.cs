using UnityEngine;

/// <summary>
/// A song ready to play with its tempo; songOffset is in milliseconds.
/// </summary>
[System.Serializable]
public struct BufferedSong
{
    public AudioClip song;
    public float songBPM;
    public double songOffset;
}
