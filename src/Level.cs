/*
 * Holds one level's metadata, song timing, cave settings and enemy pulses, filled by LevelLogic
 * from text.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Level
{
    public LevelType type;
    public LevelDifficulty difficulty;

    /// <summary>
    /// LevelLogic builds this by joining title, songName, songArtist and author.
    /// </summary>
    public string hash;
    public string fileName;
    public string title;
    public string author;
    public int ship;

    public AudioClip song;
    public string songFile;
    public string songName;
    public string songArtist;
    public string songDuration;
    /// <summary>
    /// LevelLogic stores -1 here, in songBeatOffset and in songBPM when the text value is missing,
    /// unparsable or out of range.
    /// </summary>
    public float songBeatDelay;
    public double songBeatOffset;
    public float songBPM;

    public float caveSpeed;
    public List<int> caveTypes;
    public List<int> caveParticles;
    public List<Pulse> pulseList;

    public Level()
    {
        caveTypes = new List<int>();
        caveParticles = new List<int>();
        pulseList = new List<Pulse>();
    }
}
