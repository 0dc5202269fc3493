using System.Collections.Generic;
using UnityEngine;

public abstract class LevelLogic
{
    /// <summary>
    /// Converts the TextAsset text into a Level
    /// </summary>
    public static Level ImportLevel(string fileName, TextAsset txt)
    {
        string allText = txt.text;
        return ImportLevel(fileName, allText);
    }

    /// <summary>
    /// Converts the string text into a Level
    /// </summary>
    public static Level ImportLevel(string fileName, string allText)
    {
        Level level = new Level();
        // Lines are split on '\n' only, so each line of a CRLF file keeps a trailing '\r'. The
        // loop below removes it with any other trailing whitespace.
        string[] temp = allText.Split(new[] { '\n' });

        //trim
        for (int i = 0; i < temp.Length; i++)
        {
            while (temp[i].Length > 0 && char.IsWhiteSpace(temp[i][temp[i].Length - 1]))
            {
                temp[i] =temp[i].Remove(temp[i].Length - 1);
            }
        }

        level.fileName = fileName;
        level.title = ExtractString(temp, 0);
        level.author = ExtractString(temp, 1);
        level.songFile = ExtractString(temp, 2);
        level.songName = ExtractString(temp, 3);
        level.songArtist = ExtractString(temp, 4);
        level.songDuration = ExtractString(temp, 5);

        string beatBPM;
        float beatBPMNum;
        if (ExtractString(temp, 8, out beatBPM) != null)
        {
            if (float.TryParse(beatBPM, out beatBPMNum))
            {
                if (beatBPMNum >= 40 && beatBPMNum <= 255)
                {
                    level.songBPM = beatBPMNum;
                }
                else
                {
                    level.songBPM = -1;
                }
            }
            else
            {
                level.songBPM = -1;
            }
        }
        else
        {
            level.songBPM = -1;
        }

        string beatDelay;
        float beatDelayTime;
        // The beat delay must be within 0 to 60, and the offset on the next line within 0 to 999.
        // Otherwise each is set to -1.
        if (ExtractString(temp, 6, out beatDelay) != null)
        {
            if (float.TryParse(beatDelay, out beatDelayTime))
            {
                if (beatDelayTime >= 0 && beatDelayTime <= 60)
                {
                    level.songBeatDelay = beatDelayTime;
                }
                else
                {
                    level.songBeatDelay = -1;
                }
            }
            else
            {
                level.songBeatDelay = -1;
            }
        }
        else
        {
            level.songBeatDelay = -1;
        }

        string beatOffset;
        float beatOffsetTime;
        if (ExtractString(temp, 7, out beatOffset) != null)
        {
            if (float.TryParse(beatOffset, out beatOffsetTime))
            {
                if (beatOffsetTime >= 0 && beatOffsetTime <= 999)
                {
                    level.songBeatOffset = beatOffsetTime;
                }
                else
                {
                    level.songBeatOffset = -1;
                }
            }
            else
            {
                level.songBeatOffset = -1;
            }
        }
        else
        {
            level.songBeatOffset = -1;
        }

        string difficulty = ExtractString(temp, 9);

        // Only the exact text "Easy" or "Hard" selects those difficulties, so any other value,
        // including a misspelling, gives medium.
        if (difficulty == "Easy")
        {
            level.difficulty = LevelDifficulty._easy;
        }
        else if (difficulty == "Hard")
        {
            level.difficulty = LevelDifficulty._hard;
        }
        else
        {
            level.difficulty = LevelDifficulty._medium;
        }

        // Unlike the timing fields, cave speed and the slash-separated cave lists use Parse. A
        // malformed value throws out of ImportLevel instead of falling back.
        level.caveSpeed = float.Parse(ExtractString(temp, 10));

        // Values are split on '/'. For example, "CaveTypes: 1/3/2" gives the list 1, 3, 2.
        string[] caveTypes = ExtractString(temp, 11).Split(new[] { '/' });

        foreach (string s in caveTypes)
        {
            level.caveTypes.Add(int.Parse(s));
        }

        string[] caveParticles = ExtractString(temp, 12).Split(new[] { '/' });

        foreach (string s in caveParticles)
        {
            level.caveParticles.Add(int.Parse(s));
        }
            
        // Any exception from pulse parsing is swallowed and leaves the level with no pulses, so
        // the level still loads.
        try
        {
            level.pulseList = PulseLogic.ExtractPulseList(temp);
        }
        catch
        {
            level.pulseList = new List<Pulse>();
        }
            
        // The hash is a plain concatenation of text fields, not a digest. Two levels with the same
        // four fields get the same value.
        level.hash = level.title + level.songName + level.songArtist + level.author;

        return level;
    }

    private static string ExtractString(string[] lines, int line)
    {
        string t;

        return ExtractString(lines, line, out t);
    }

    private static string ExtractString(string[] lines, int line, out string finalValue)
    {
        // Splits the line on single spaces and drops the first token as the label. The rest is
        // joined back with single spaces, so "SongName: My Song" yields "My Song".
        string[] splitedLine = lines[line].Split(new[] { ' ' });
        finalValue = string.Empty;

        if (splitedLine.Length > 0)
        {
            for (int j = 1; j < splitedLine.Length; j++)
            {
                if (j != splitedLine.Length - 1)
                {
                    finalValue += splitedLine[j] + " ";
                }
                else
                {
                    finalValue += splitedLine[j];
                }
            }
            return finalValue;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Converts the Level into a string
    /// </summary>
    public static string ExportLevel(Level level)
    {
        string caveTypes = string.Empty;

        // Values are joined with '/' in the order read. A single entry is written alone, e.g. the
        // list 1, 3, 2 becomes "1/3/2".
        if (level.caveTypes.Count <= 1)
        {
            caveTypes = level.caveTypes[0].ToString();
        }
        else
        {
            caveTypes = level.caveTypes[0].ToString();
            for (int i = 1; i < level.caveTypes.Count; i++)
            {
                caveTypes = caveTypes + "/" + level.caveTypes[i].ToString();
            }
        }

        string caveParticles = string.Empty;

        if (level.caveParticles.Count <= 1)
        {
            caveParticles = level.caveParticles[0].ToString();
        }
        else
        {
            caveParticles = level.caveParticles[0].ToString();
            for (int i = 1; i < level.caveParticles.Count; i++)
            {
                caveParticles = caveParticles + "/" + level.caveParticles[i].ToString();
            }
        }

        string enemySpawns = string.Empty;

        if (level.pulseList.Count > 0)
        {
            for (int i = 0; i < level.pulseList.Count; i++)
            {
                // Pulses with no entries are not written at all. Each written pulse starts a new
                // line with its spawnTick.
                if (level.pulseList[i].pptList.Count > 0)
                {
                    enemySpawns += "\n";
                    enemySpawns += level.pulseList[i].spawnTick.ToString();

                    // Every written pulse lists all nine lanes. Each slot starts as lane k+1 with
                    // type 0 until an entry replaces it.
                    Vector2[] fillPPT = new Vector2[9];

                    for (int k = 0; k < fillPPT.Length; k++)
                    {
                        fillPPT[k] = new Vector2(k + 1, 0);
                    }

                    foreach (Vector2 v in level.pulseList[i].pptList)
                    {
                        // An entry's x is its 1-based lane and its y is its enemy type. The entry
                        // (3, 2) fills slot 2 with lane 3 and type 2.
                        fillPPT[Mathf.RoundToInt(v.x) - 1] = new Vector2(Mathf.RoundToInt(v.x), v.y);
                    }

                    for (int j = 0; j < fillPPT.Length; j++)
                    {
                        // Each lane is written as its number followed by the code that
                        // PulseLogic.EnemyTypeDict returns for its type, with a space before each.
                        enemySpawns += " " + fillPPT[j].x.ToString() + PulseLogic.EnemyTypeDict(Mathf.RoundToInt(fillPPT[j].y));
                    }
                }
            }
        }

        string difficulty = string.Empty;

        if (level.difficulty == LevelDifficulty._easy)
        {
            difficulty = "Easy";
        }
        else if (level.difficulty == LevelDifficulty._medium)
        {
            difficulty = "Medium";
        }
        else if (level.difficulty == LevelDifficulty._hard)
        {
            difficulty = "Hard";
        }
        else
        {
            difficulty = "Medium";
        }

        // The fields are written in the line order ImportLevel reads them, with the delay, offset
        // and BPM lines at 6, 7 and 8.
        return "Title: " + level.title + "\nAuthor: " + level.author + "\nSongFile: " + level.songFile + "\nSongName: " + level.songName + "\nSongArtist: " + level.songArtist + "\nDuration: " +
            level.songDuration + "\nBeatDelay: " + level.songBeatDelay + "\nBeatOffset: " + level.songBeatOffset + "\nBPM: " + level.songBPM + "\nDificulty: " + difficulty + "\nCaveSpeed: " + level.caveSpeed + "\nCaveTypes: " +
            caveTypes + "\nCaveParticles: " + caveParticles + "\nEnemiesSpawn: " + enemySpawns;
    }
}
