using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;

//Generador de canciones de eventos
public delegate void Beat();

/// <summary>
/// Starts the level, loads its song, and relays metronome beats to the static beat delegates while
/// the game is running.
/// </summary>
public class GameManager : MonoBehaviour {
    //Eventos por si alguien lo quiere usar
    public static VoidEvent OnLevelLoad;
    //
    public static bool gameIsOver;
    public static bool gameIsOverPanelIsActive;
    public static Beat beat1;
    public static Beat beat2;
    public static Beat beat2alt;
    public static Beat beat05;
    //"actual level" sirve para almacenar el nivel actual a jugar.
    public static Level actualLevel;

    [Header("Dependencias")]
    [SerializeField] private PauseMenuManager pauseMenuManager;
    [SerializeField] private MetronomePro_Player metronome_Player;
    [SerializeField] private MetronomePro metronome;
    [SerializeField] private EnemiesSpawner enemiesSpawner;
    [SerializeField] private Image backgroundImage;
    [SerializeField] private Sprite[] backgroundImages;

    [Header("Variables")]
    public float songStartDelay;
    public float songEnemySpawnDelay;
    public Level testLevelPublic;

    [Header("Lists")]
    private AudioSource ass;

    void Start () {
        gameIsOver = false;
        gameIsOverPanelIsActive = false;

        //Random Background
        int random = Random.Range(0, backgroundImages.Length);

        backgroundImage.sprite = backgroundImages[random];

        ass = metronome_Player.GetComponentInParent<AudioSource>();
        ass.volume = PlayerPrefs.GetFloat("MasterVolume") * PlayerPrefs.GetFloat("MusicVolume");

        //Detecting if you came by the main menu or the level editor
        if(SongsArray.currentLevel == null)
        {
            actualLevel = testLevelPublic;

            ass.clip = actualLevel.song;
        }
        else
        {
            //En caso de ser un nivel comunitario, el nivel ya está seteado
            actualLevel = SongsArray.currentLevel;

            //En caso de ser comunitario, traerse el archivo de música local.
            StartCoroutine(FetchSong());
        }

        //Por si Alguien quiere suscribirse a un evento de inicio de nivel
        if(OnLevelLoad != null) { OnLevelLoad.Invoke(); }

        //Aplicar configuraciones de BPM/offset
        metronome.Bpm = actualLevel.songBPM;
        // songBeatDelay is in seconds and OffsetMS in milliseconds, hence the 1000 factor.
        metronome.OffsetMS = actualLevel.songBeatOffset + (actualLevel.songBeatDelay * 1000f);

        // The test level's ticks come from its own BPM and offset, so they are calculated once
        // these are set.
        if (SongsArray.currentLevel == null)
        {
            metronome.CalculateIntervals();

            //In case the pulse count starts on 0, we need to spawn the particles by this beat coroutine as beat1 doesn't exist;
            if (actualLevel.pulseList[0].spawnTick == 0)
            {
                StartCoroutine(PreBeatParticlesCorou());
            }
        }

        StartCoroutine(PlayMusic());

        // The delegates are static and outlive the scene, so they are cleared on scene change to
        // drop handlers of destroyed objects.
        SceneManager.activeSceneChanged += ClearBeatDelegates;
    }

    private void ClearBeatDelegates(Scene current, Scene next)
    {
        beat1 = null;
        beat2 = null;
        beat2alt = null;
        beat05 = null;

        SceneManager.activeSceneChanged -= ClearBeatDelegates;
    }

    IEnumerator PlayMusic()
    {
        while(songStartDelay > 0)
        {
            songStartDelay -= Time.deltaTime;
            yield return null;
        }

        metronome_Player.PlaySong(true);
    }

    public void Beat05()
    {
        if (!gameIsOver) { if (beat05 != null) { beat05.Invoke(); } }
    }

    public void Beat1() {
        if (!gameIsOver) { if (beat1 != null) { beat1.Invoke(); } }
    }

    public void Beat2() {
        if (!gameIsOver) { if (beat2 != null) { beat2.Invoke(); } }
    }

    public void Beat2Alt() {
        if (!gameIsOver) { if (beat2alt != null) { beat2alt.Invoke(); } }
    }

    /// <summary>
    /// Community songs load from disk; other levels use their bundled clip. Intervals are computed
    /// only after the clip is set.
    /// </summary>
    IEnumerator FetchSong()
    {
        if(actualLevel.type == LevelType._community)
        {
            string path = Global.musicPath + actualLevel.songFile;
            string url  = string.Format("file://{0}", path);

            AudioClip song = null;
            UnityWebRequest www = null;

            AudioType audioType = AudioType.OGGVORBIS;

            // Extension matching is on the whole url; unknown extensions are tried as OGG.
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

            

            if (audioType != AudioType.MPEG)
            {
                www = UnityWebRequestMultimedia.GetAudioClip(url, audioType);
            }
            else
            {
                // MP3 is downloaded as raw bytes and decoded with NAudio instead of as an audio
                // clip.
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
                    //NAudio library added in: GameManager
                    yield return song = NAudioPlayer.FromMp3Data(rawSongData);
                }
                
            }
            www.Dispose();

            // On failure song is null, and the level still plays on with no clip.
            actualLevel.song = song;
            ass.clip = song;

            if (song != null)
            {
                Debug.Log("Fetched community song with name: " + song.name + " and length: " + song.length + " with type: " + audioType);

                SteamStats.Instance.SetAchv(SteamEnumAchv.API_achv_resourceful);
            }
        }
        else
        {
            ass.clip = actualLevel.song;
        }

        yield return null;

        metronome.CalculateIntervals();

        //Calculamos el offset de los pre-beats de audio (las partículas) en caso de que el primer pulso sea temprano,
        //para que no se atrasen.
        if (actualLevel.pulseList[0].spawnTick == 0)
        {
            yield return PreBeatParticlesCorou();
        }
    }

    IEnumerator PreBeatParticlesCorou()
    {
        //Restar el tiempo del primer beat del primer spawn + 0.1
        float offset = songStartDelay + (float)metronome.songTickTimes[0] - (float)metronome.interval - 0.1f;
        yield return new WaitForSeconds(offset);
        enemiesSpawner.PreSpawnParticlesCheck();
    }
}
