// Jobs 15-21 and 23: the game scene ("GameScene") as the host builds it, driven through the frame loop.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Starts the game scene on a level, as the menu hands it on.</summary>
    static class Play
    {
        /// <summary>
        /// Format slots: {0} song file, {1} beat delay, {2} beat offset, {3} difficulty, {4} cave
        /// types, with BPM fixed at 120 and CaveSpeed at 30. The text ends with "EnemiesSpawn:" and
        /// a newline, so the pulse lines appended after it, each a tick followed by lane-and-letter
        /// slots such as "2 4a 6a", become the level's enemies.
        /// </summary>
        public const string Header = "Title: Night Drive\nAuthor: Ana\nSongFile: {0}\nSongName: Drive\nSongArtist: The Band\nDuration: 0:20\nBeatDelay: {1}\n" +
            "BeatOffset: {2}\nBPM: 120\nDificulty: {3}\nCaveSpeed: 30\nCaveTypes: {4}\nCaveParticles: 0/2\nEnemiesSpawn:\n";

        /// <summary>
        /// Each call begins with World.Start, writes a 20 s drive.wav into the music folder,
        /// imports the text as drive.txt and hands the level on through SongsArray.currentLevel
        /// before loading GameScene. Levels other than community get a bundled 20 s clip as their
        /// song. Tests call it again partway through to start a new case, and use the returned
        /// level for its hash.
        /// </summary>
        public static Level Level(string pulses, LevelType type = LevelType._community, int ship = 0, string difficulty = "Medium",
            string song = "drive.wav", float delay = 0f, int offset = 0, string caves = "0/1")
        {
            World.Start();
            Wav(Path.Combine(Global.musicPath, "drive.wav"), 20f);
            Level level = LevelLogic.ImportLevel("drive.txt", string.Format(Header, song, delay, offset, difficulty, caves) + pulses);
            level.type = type;
            level.ship = ship;
            if (type != LevelType._community) level.song = Boot.Clip("bundled", 20f);
            SongsArray.currentLevel = level;
            LocalizationManager.instance.LoadLocalizedText(0);
            SceneManager.LoadScene("GameScene");
            return level;
        }

        /// <summary>A 16-bit mono WAV holding a 440 Hz tone.</summary>
        public static void Wav(string path, float seconds) { World.Wav(path, seconds, 8000); }

        /// <summary>
        /// FindObjectOfType returns a single object of the type, so these lookups assume one
        /// instance in the scene.
        /// </summary>
        public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
        public static T[] All<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>(); }
        /// <summary>
        /// Reads a member by name through o.Get and casts it; a wrong T fails the cast with an
        /// InvalidCastException.
        /// </summary>
        public static T Field<T>(object o, string field) { return (T)o.Get(field); }
        public static string Text(object o, string field) { return Field<Text>(o, field).text; }
        /// <summary>
        /// Looked up by name on each use, so it follows a reloaded scene.
        /// </summary>
        public static AudioSource Music { get { return GameObject.Find("MusicSource").GetComponent<AudioSource>(); } }
        public static void InputEnabled() { World.RunUntil(() => Field<bool>(Find<PlayerController>(), "inputEnabled"), 5f); }
    }

    /// <summary>
    /// The header's 120 BPM puts ticks 0.5 s apart, which the tick-based waits and time limits
    /// below rely on.
    /// </summary>
    public class GameSceneTests
    {
        [Fact]
        public void CommunityLevelsPlayWavAndMp3SongsOnTheMetronomeBeat()
        {
            // Delay 1 s and offset 250, which the asserts below read as a first tick at 1 + 0.25 =
            // 1.25 s.
            Play.Level("8 5a", delay: 1f, offset: 250);
            int beats = 0;
            // Counts raises of GameManager's static beat1 event.
            GameManager.beat1 += () => beats++;
            var metronome = Play.Find<MetronomePro>();
            // At 0.9 s, still inside the 1 s delay, the music has not started; it must start
            // within the next second.
            Engine.RunSeconds(0.9f);
            Assert.False(Play.Music.isPlaying);
            World.RunUntil(() => Play.Music.isPlaying, 1f);
            Assert.Equal("drive", Play.Music.clip.name);
            Assert.Equal(20f, Play.Music.clip.length, 2);
            // 60 / 120 BPM = 0.5 s between ticks, so the tick times run 1.25, 1.75, 2.25 and so
            // on.
            Assert.Equal(0.5, metronome.interval, 6);
            Assert.Equal(1.25, metronome.songTickTimes[0], 6);
            Assert.Equal(1.75, metronome.songTickTimes[1], 6);
            // Ticks at 1.25, 1.75, 2.25, 2.75 and 3.25 all lie below 3.3 s, hence five beats and
            // tick 5.
            World.RunUntil(() => Play.Music.time > 3.3f, 5f);
            Assert.Equal(5, beats);
            Assert.Equal(5, metronome.CurrentTick);

            Play.Level("8 5a", song: "tone.mp3");
            // The mp3 is copied only after the level has started loading, yet the music must still
            // start within 2 s.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", "tone.mp3"), Global.musicPath + "tone.mp3");
            World.RunUntil(() => Play.Music.isPlaying, 2f);
            Assert.Equal(16000, Play.Music.clip.frequency);
            Assert.InRange(Play.Music.clip.length, 3f, 3.2f);
            var data = new float[2000];
            // Reads 2000 samples starting at sample 11025, away from the start; a peak above 0.3
            // shows decoded audio, not silence.
            Play.Music.clip.GetData(data, 11025);
            Assert.True(data.Max() > 0.3f);
            World.NoErrors();
        }
    
        [Fact]
        public void PulsesSpawnOnTheirTicksAndTheLevelClearsWhenNoEnemyIsLeft()
        {
            // Pulses on tick 2 in lanes 4 and 6 and on tick 4 in lane 1, at Easy.
            Play.Level("2 4a 6a\n4 1a", difficulty: "Easy");
            var spawner = Play.Find<EnemiesSpawner>();
            var metronome = Play.Find<MetronomePro>();
            World.RunUntil(() => metronome.CurrentTick == 2, 4f);
            // The warning particles show on the tick before the spawn, in the pulse's lanes.
            var warnings = Play.All<ParticleSystem>().Where(p => p.name.StartsWith("WarningParticles")).Select(p => p.transform.position.x).OrderBy(x => x);
            // Lanes count from 1 and grid indices from 0, so lanes 4 and 6 are grid[3] and
            // grid[5]; the warnings are sorted by x, so grid[3] is expected left of grid[5].
            Assert.Equal(new[] { spawner.grid[3].position.x, spawner.grid[5].position.x }, warnings);
            Assert.Empty(spawner.currentEnemies);
            World.RunUntil(() => metronome.CurrentTick == 3, 1f);
            // The enemies spawn on tick 3, one tick after their warnings, in pulse order.
            Assert.Equal(new[] { 4, 6 }, spawner.currentEnemies.Select(e => e.GetComponent<Enemy>().lane));
            Assert.All(spawner.currentEnemies, e => Assert.Equal(spawner.grid[e.GetComponent<Enemy>().lane - 1].position, e.position));
            // Two frames pass before the velocities are read.
            Engine.Step(); Engine.Step();
            // Easy: 10 units a second where they spawn.
            Assert.All(spawner.currentEnemies, e => Assert.Equal(-10f, e.GetComponent<Rigidbody>().velocity.z, 1));
            // The tracker marks the pulse's lanes (depth perception is on by default).
            var tracker = spawner.currentTrackers.Single().GetComponent<EnemyTracker>();
            // The tracker's 9 lane flags are indexed from 0, so lanes 4 and 6 set flags 3 and 5.
            Assert.Equal(new[] { 3, 5 }, Enumerable.Range(0, 9).Where(i => tracker.lanes[i]));

            // gameIsOver is already true once the third enemy, from the last pulse, has spawned.
            World.RunUntil(() => spawner.currentEnemies.Count == 3, 2f);
            Assert.True(GameManager.gameIsOver);
            var victory = Play.Field<GameObject>(Play.Find<ScoreManager>(), "victoryPanel");
            // The victory panel waits for every enemy to leave play, then appears within 5 s.
            World.RunUntil(() => spawner.currentEnemies.Count == 0, 10f);
            Assert.False(victory.activeSelf);
            World.RunUntil(() => victory.activeSelf, 5f);
            World.NoErrors();

            // A slot of a type with no enemy (j) spawns nothing; its warning shows, and the next pulse still comes.
            Play.Level("2 5j\n4 5a");
            spawner = Play.Find<EnemiesSpawner>();
            // The lane-5 enemy of the tick-4 pulse is the only one that spawns.
            World.RunUntil(() => spawner.currentEnemies.Count == 1, 5f);
            World.NoErrors();

            // The inspector's test level (no level handed on) times a tick-0 pulse's warning from its own BPM and delay.
            World.Start();
            SceneManager.LoadScene("GameScene");
            Level test = LevelLogic.ImportLevel("test.txt", string.Format(Play.Header, "test.wav", 1, 0, "Medium", "0/1") + "0 5a");
            test.song = Boot.Clip("test", 20f);
            Play.Find<GameManager>().testLevelPublic = test;
            // No warning by 1.2 s, and one within the following 0.5 s.
            Engine.RunSeconds(1.2f);
            Assert.DoesNotContain(Play.All<ParticleSystem>(), p => p.name.StartsWith("WarningParticles"));
            World.RunUntil(() => Play.All<ParticleSystem>().Any(p => p.name.StartsWith("WarningParticles")), 0.5f);
        }

        [Fact]
        public void EachEnemyTypeFollowsItsOwnRule()
        {
            // Seven slots across ticks 2 to 8; each check below finds its enemy by its component.
            Play.Level("2 1d 9e\n3 3c 7h\n4 4i\n5 5f\n8 5g");
            var spawner = Play.Find<EnemiesSpawner>();
            var score = Play.Find<ScoreManager>();
            Transform[] grid = spawner.grid;
            // Waits until an EnemyAlternator is in the scene before any check.
            World.RunUntil(() => Play.Find<EnemyAlternator>() != null, 6f);

            // Doors: shots only land while the doors are open, as the door animation's events say.
            var alternator = Play.Find<EnemyAlternator>();
            // The first hit, with the doors shut, leaves health at 1.
            alternator.Hit(1f);
            Assert.Equal(1f, alternator.health);
            World.RunUntil(() => alternator.doorIsOpen, 1f);
            // firedTriggers records the triggers set on the Animator, here OpenDoor.
            Assert.Contains("OpenDoor", alternator.GetComponent<Animator>().firedTriggers);
            alternator.Hit(1f);
            // Deactivated rather than destroyed, so the object still exists.
            Assert.False(alternator.gameObject.activeSelf);

            // Lane changes: a beat shows the next lane, the next beat moves there, around the ring.
            var straight = Play.Find<EnemyCircularStraight>();
            var reverse = Play.Find<EnemyCircularReverse>();
            // The lane fields change first and the position follows a beat later, hence the second
            // wait.
            World.RunUntil(() => straight.lane == 2 && reverse.lane == 6, 2f);
            // Lane 2 is grid[1]; 0.01 is allowed in x.
            World.RunUntil(() => Mathf.Abs(straight.transform.position.x - grid[1].position.x) < 0.01f, 1f);
            // Lane 6 is grid[5], matched in y to 2 decimal places.
            Assert.Equal(grid[5].position.y, reverse.transform.position.y, 2);

            // Retracting orbs: a hit on the core sends the orbs out to the next lanes; the last orb's death takes the core.
            var retractor = Play.Find<EnemyRetractor>();
            World.RunUntil(() => retractor.orbList.Count == 2, 1f);
            retractor.Hit(1f);
            World.RunUntil(() => Field<bool>(retractor.orbList[1], "canBeHit"), 1f);
            // Lanes 8 and 9, grid[7] and grid[8], in orb list order.
            Assert.Equal(new[] { grid[7].position.x, grid[8].position.x }, retractor.orbList.Select(o => o.transform.position.x));
            int kills = Play.Field<int>(score, "totalKills");
            // Hitting the first orb removes it from orbList, so index 0 then holds the other orb.
            retractor.orbList[0].Hit(1f);
            // The other orb comes back: it takes no shot until the core is hit again.
            Assert.Single(retractor.orbList);
            retractor.orbList[0].Hit(1f);
            Assert.Single(retractor.orbList);
            // The core's collider must be on again before the core can be hit.
            World.RunUntil(() => retractor.GetComponent<Collider>().enabled, 1f);
            retractor.Hit(1f);
            World.RunUntil(() => Field<bool>(retractor.orbList[0], "canBeHit"), 1f);
            retractor.orbList[0].Hit(1f);
            World.RunUntil(() => !retractor.gameObject.activeSelf, 1f);
            // Over the whole sequence the kill count rises by only one.
            Assert.Equal(kills + 1, Play.Field<int>(score, "totalKills"));

            // Splitting: two halves go to two free lanes other than the splitter's.
            var splitter = Play.Find<EnemySplitter>();
            // The splitter sits in lane 4, which the halves must avoid.
            splitter.Hit(1f);
            var halves = Play.All<EnemySplitter_Duplicate>();
            Assert.Equal(2, halves.Length);
            Assert.Equal(2, halves.Select(h => h.lane).Distinct().Count());
            Assert.DoesNotContain(4, halves.Select(h => h.lane));
            // Both halves are registered among the spawner's current enemies.
            Assert.All(halves, h => Assert.Contains(h.transform, spawner.currentEnemies));
            // Each half is either already gone or within 0.02 of its lane in x.
            World.RunUntil(() => halves.All(h => !h.gameObject.activeSelf || Mathf.Abs(h.transform.position.x - grid[h.lane - 1].position.x) < 0.02f), 2f);

            // The disabler, shot down in the ship's lane, leaves a locker that takes the shield and goes after four beats.
            var ship = Play.Find<PlayerShip>();
            // The locker counts only once it has no parent, after it has left the disabler.
            World.RunUntil(() => Play.Find<EnemyDisablerLocker>() != null && Play.Find<EnemyDisablerLocker>().transform.parent == null, 8f);
            var locker = Play.Find<EnemyDisablerLocker>();
            // The shield goes to 0 while health stays 2.
            World.RunUntil(() => ship.shield == 0f, 2f);
            Assert.Equal(2f, ship.health);
            // locker == null uses Unity's overloaded equality, true once the object is destroyed.
            World.RunUntil(() => locker == null, 4f);

            // The energy orb takes no shot; reaching the ship it scores and does no harm.
            var orb = Play.Find<EnemyEnergyOrb>();
            kills = Play.Field<int>(score, "totalKills");
            // The orb deactivates on reaching the ship; the kill count rises by one and health
            // stays 2.
            World.RunUntil(() => !orb.gameObject.activeSelf, 8f);
            Assert.Equal(kills + 1, Play.Field<int>(score, "totalKills"));
            Assert.Equal(2f, ship.health);
            World.NoErrors();

            // An alternator reused from the pool toggles its doors once a beat.
            Play.Level("2 3c\n4 3c");
            World.RunUntil(() => Play.Find<EnemyAlternator>() != null, 4f);
            alternator = Play.Find<EnemyAlternator>();
            // DestroySelf(true) returns it, and the second pulse reactivates the same instance.
            alternator.DestroySelf(true);
            World.RunUntil(() => alternator.gameObject.activeSelf, 2f);
            Engine.RunSeconds(0.2f);
            // Exactly one beat1 handler targets the reused alternator, so reactivation does not
            // add a second subscription.
            Assert.Single(GameManager.beat1.GetInvocationList(), d => ReferenceEquals(d.Target, alternator));
        }

        [Fact]
        public void TheShipMovesInTheGridFiresOnEachBeatAndUsesItsSpecialAttack()
        {
            // The skin is assigned after the level starts loading; one frame later the ship's mesh
            // shows its material.
            var skin = ScriptableObject.CreateInstance<Skin>();
            skin.main1Mat = new Material { name = "Gold" };
            Play.Level("9 9a");
            SkinScript.activeSkinShip = skin;
            Engine.Step();
            var pc = Play.Find<PlayerController>();
            // The nine grid cells, read from PlayerController's private grid field.
            Transform[] grid = Play.Field<Transform[]>(pc, "grid");
            Assert.Equal("Gold", pc.playerShip.GetComponentInChildren<MeshRenderer>().sharedMaterial.name);
            Play.InputEnabled();
            Input.SetAxis("Horizontal", 1f);
            // == here is Vector3's approximate equality, within 1e-5; Horizontal 1 moves the ship
            // to grid[5].
            World.RunUntil(() => pc.transform.position == grid[5].position, 1f);
            Input.SetAxis("VerticalKeyboard", 1f);
            // Adding VerticalKeyboard 1 moves it to grid[8].
            World.RunUntil(() => pc.transform.position == grid[8].position, 1f);
            Input.SetAxis("Horizontal", 0f);
            Input.SetAxis("VerticalKeyboard", 0f);
            // Both axes at 0 bring it back to grid[4].
            World.RunUntil(() => pc.transform.position == grid[4].position, 1f);
            Input.PressKey(KeyCode.Keypad1);
            // Keypad 1 sends it to grid[0]; keypad 9 is used later to aim at grid[8].
            World.RunUntil(() => pc.transform.position == grid[0].position, 1f);

            // A shot on every beat, homing to the lane the ship aims at.
            var metronome = Play.Find<MetronomePro>();
            var sound = Play.Field<AudioSource>(pc.playerShip, "shipAss");
            // Shots are counted through shipAss's oneShots; three ticks must add exactly three.
            int shots = sound.oneShots.Count, tick = metronome.CurrentTick;
            World.RunUntil(() => metronome.CurrentTick == tick + 3, 2f);
            Assert.Equal(shots + 3, sound.oneShots.Count);
            Engine.RunSeconds(0.3f);
            // Vector2.Distance takes the positions in x and y only, through Unity's
            // Vector3-to-Vector2 conversion.
            Assert.Contains(Play.All<Projectile>(), p => Vector2.Distance(p.transform.position, grid[0].position) < 0.05f);

            // Ship 1 launches its mini ships once they are in place; the sweep scores what it meets.
            var specialNumber = Play.Field<Text>(Play.Find<HUDManager>(), "specialNumber");
            // The special is used only after miniShipsInPosition is true.
            World.RunUntil(() => Field<bool>(pc.playerShip, "miniShipsInPosition"), 5f);
            Input.PressKey(KeyCode.Space);
            World.RunUntil(() => GameObject.Find("SpecialAttackCanvas(Clone)") != null, 2f);
            // Using the special drops this ship's counter to 0.
            Assert.Equal("0", specialNumber.text);
            // The one enemy, from the 9a pulse, is scored by the sweep.
            World.RunUntil(() => Play.Field<int>(Play.Find<ScoreManager>(), "totalKills") == 1, 4f);

            // Ship 2 fires one more shot per charge, after the intro.
            Play.Level("30 5a", ship: 1);
            Engine.Step();
            World.RunUntil(() => IntroStuff.introEnded, 3f);
            Engine.RunSeconds(0.6f);
            sound = Play.Field<AudioSource>(Play.Find<PlayerShip2>(), "shipAss");
            shots = sound.oneShots.Count;
            Input.PressKey(KeyCode.Space);
            Engine.Step();
            // The extra shot is heard in the same frame as Space.
            Assert.Equal(shots + 1, sound.oneShots.Count);
            Assert.Equal("2", Play.Text(Play.Find<HUDManager>(), "specialNumber"));

            // Ship 3 fires a rocket that locks onto the lane it aims at.
            Play.Level("30 5a", ship: 2);
            Engine.Step();
            World.RunUntil(() => Field<bool>(Play.Find<PlayerShip3>(), "miniShipsInPosition"), 5f);
            // Keypad 9 aims at grid[8] half a second before Space fires the rocket.
            Input.PressKey(KeyCode.Keypad9);
            Engine.RunSeconds(0.5f);
            Input.PressKey(KeyCode.Space);
            World.RunUntil(() => GameObject.Find("RocketSpecial(Clone)") != null, 1f);
            Transform rocket = GameObject.Find("RocketSpecial(Clone)").transform;
            World.RunUntil(() => Vector2.Distance(rocket.position, grid[8].position) < 0.02f, 1f);
            // The counter reads "2" after the rocket.
            Assert.Equal("2", Play.Text(Play.Find<HUDManager>(), "specialNumber"));
            World.NoErrors();
        }

        [Fact]
        public void ShotsScoreAndEnemiesThatReachTheShipTakeShieldThenHullToGameOver()
        {
            // Two lane-5 a pulses, then three lane-5 b pulses on ticks 10, 14 and 18.
            Play.Level("4 5a\n6 5a\n10 5b\n14 5b\n18 5b");
            var score = Play.Find<ScoreManager>();
            var hud = Play.Find<HUDManager>();
            World.RunUntil(() => Play.Field<int>(score, "totalKills") == 2, 8f);
            // After two kills the combo reads "x3".
            Assert.Equal("x3", Play.Text(score, "comboText"));
            // The score text must become neither empty nor "0".
            World.RunUntil(() => Play.Text(score, "scoreCountText") != "" && Play.Text(score, "scoreCountText") != "0", 1f);

            var ship = Play.Find<PlayerShip>();
            World.RunUntil(() => ship.shield == 0f, 8f);
            // Once the shield is gone the HUD names the hull and shows 2.
            Assert.Equal("Hull", Play.Text(hud, "shieldName"));
            Assert.Equal("2", Play.Text(hud, "shieldNumber"));
            World.RunUntil(() => ship.health == 1f, 3f);
            // At health 1 the status reads "Critical".
            Assert.Equal("Critical", Play.Text(hud, "shieldStatus"));
            World.RunUntil(() => PlayerController.playerIsDead, 3f);
            // The metronome stops on death.
            Assert.False(Play.Find<MetronomePro>().active);
            var defeat = Play.Field<GameObject>(score, "defeatPanel");
            World.RunUntil(() => defeat.activeSelf, 4f);
            // Title and author come from the header, joined with " - ".
            Assert.Equal("Night Drive - Ana", Play.Text(score, "defeatTitleAuthor"));
            // timeScale returns to 1 after the defeat panel appears.
            World.RunUntil(() => Time.timeScale == 1f, 1f);
            World.NoErrors();

            // An enemy's shield takes a hit smaller than itself; the hull is left whole.
            Play.Level("4 1a");
            // Set on the type's script before the tick-4 spawn; the hit comes one frame after the
            // enemy appears.
            Play.Find<EnemiesSpawner>().enemyTypeScripts[0].shield = 2f;
            World.RunUntil(() => Play.Find<Enemy1>() != null, 4f);
            Engine.Step();
            var shielded = Play.Find<Enemy1>();
            shielded.Hit(1f);
            // Shield 2 drops to 1 and health stays 2.
            Assert.Equal(new[] { 1f, 2f }, new[] { shielded.shield, shielded.health });
        }

        [Fact]
        public void AnEnemyPassingTheDestroyerBreaksTheComboAndFlashesItsLane()
        {
            // The two lane-5 enemies are shot; the lane-1 enemy on tick 8 is the one that passes.
            Play.Level("4 5a\n6 5a\n8 1a");
            var score = Play.Find<ScoreManager>();
            var hud = Play.Find<HUDManager>();
            World.RunUntil(() => Play.Field<int>(score, "totalKills") == 2, 8f);
            // Marker 0 stands for lane 1.
            var marker = Play.Field<GameObject[]>(hud, "enemiesMissedMarkers")[0];
            World.RunUntil(() => marker.activeSelf, 8f);
            Assert.Equal(1, Play.Field<int>(score, "totalMisses"));
            // The miss resets the combo to 1.
            Assert.Equal(1, Play.Field<int>(score, "currentCombo"));
            Assert.Contains(Play.Field<AudioSource>(hud, "ass").oneShots, s => s.clip.name == "missedEnemy");
            // Note the space in "x 1", unlike "x3" elsewhere.
            World.RunUntil(() => Play.Text(score, "comboText") == "x 1", 1f);
            World.NoErrors();

            // A Destroyer that takes caves only leaves energy orbs alone.
            Play.Level("4 1g");
            var destroyer = Play.Find<Destroyer>();
            // With enemies and bullets off, this Destroyer is left to take caves only.
            destroyer.enemies = destroyer.bullets = false;
            World.RunUntil(() => Play.Find<EnemyEnergyOrb>() != null, 4f);
            var orb = Play.Find<EnemyEnergyOrb>();
            // The orb is still active 2 units past the Destroyer.
            World.RunUntil(() => orb.transform.position.z < destroyer.transform.position.z - 2f, 8f);
            Assert.True(orb.gameObject.activeSelf);
        }

        [Fact]
        public void AClearedLevelShowsItsStarsAndSavesTheBestPlay()
        {
            // Nine counted enemies, all shot down at full combo: exactly the maximum, a perfect.
            Level level = Play.Level("4 5a\n6 5a\n8 5a\n10 5a\n12 5a\n14 5a\n16 5a\n18 5a\n20 5a", LevelType._official);
            // The level is official, so its score goes to ofiHashTable; a SteamSync is added and
            // synced before the first frame.
            Inspector.Add<SteamSync>("SteamSync", null).CloudSync();
            Engine.Step();
            var score = Play.Find<ScoreManager>();
            var victory = Play.Field<GameObject>(score, "victoryPanel");
            World.RunUntil(() => victory.activeSelf, 25f);
            Assert.True(Play.Field<GameObject>(score, "victoryMode_Cleared").activeSelf);
            // N0 formats with the current culture's group separator, matching the panel text.
            Assert.Equal(1000000.ToString("N0"), Play.Text(score, "victoryScore"));
            // Nine kills shown as "x9".
            Assert.Equal("x9", Play.Text(score, "victoryStats_Kills"));
            var stars = Play.Field<Image[]>(score, "victoryStars");
            World.RunUntil(() => stars.All(i => i.color == Color.yellow), 2f);
            // The star sounds play in order: star1, star2, star3.
            Assert.Equal(new[] { "star1", "star2", "star3" }, Play.Find<GameSceneSFX>().GetComponent<AudioSource>().oneShots.Select(o => o.clip.name).Where(n => n.StartsWith("star")));

            // A fresh SaveData with empty tables, Classic skins and zero counts, set as both the
            // current and the fresh save data before syncing.
            Global.currentSaveData = Global.freshSaveData = new SaveData(new System.Collections.Hashtable(), new System.Collections.Hashtable(), SkinName.Classic, SkinName.Classic, SkinName.Classic, 0, 0, 0, 0, 0, 0, Global.userID, "");
            UnityEngine.Object.FindObjectOfType<SteamSync>().CloudSync();
            SaveData saved = Global.currentSaveData;
            // The best score is stored under the level's hash.
            Assert.Equal(1000000, (int)saved.ofiHashTable[level.hash]);
            // Medium is Play.Level's default difficulty, hence clearedMedium.
            Assert.Equal(new[] { 3, 1, 1, 1 }, new[] { saved.stars, saved.perfects, saved.clearedTotal, saved.clearedMedium });
            SteamStats steam = SteamStats.Instance;
            // Steam stats carry the same four counts, and the reaching achievement is set.
            Assert.Equal(new int?[] { 3, 1, 1, 1 }, new[] { steam.GetStat(SteamEnumStats.API_stars), steam.GetStat(SteamEnumStats.API_perfects),
                steam.GetStat(SteamEnumStats.API_clears), steam.GetStat(SteamEnumStats.API_medium_clears) });
            Assert.True(steam.GetAchv(SteamEnumAchv.API_achv_reaching));
            World.NoErrors();

            // Under one star the panel shows the failed play and nothing is saved.
            level = Play.Level("4 5a\n6 1a\n8 3a");
            Inspector.Add<SteamSync>("SteamSync", null).CloudSync();
            Engine.Step();
            score = Play.Find<ScoreManager>();
            victory = Play.Field<GameObject>(score, "victoryPanel");
            World.RunUntil(() => victory.activeSelf, 15f);
            // A failed play: the Failed mode shows and the score turns red.
            Assert.True(Play.Field<GameObject>(score, "victoryMode_Failed").activeSelf);
            Assert.Equal(Color.red, Play.Field<Text>(score, "victoryScore").color);
            // This community level's hash is absent from comHashTable, and no save file exists.
            Assert.False(Global.currentSaveData.comHashTable.ContainsKey(level.hash));
            Assert.False(File.Exists(Global.saveFilePath));

            // With no counted enemy (a rock that passes) the level clears at the maximum.
            Play.Level("4 1b");
            // The 1b rock passes without being counted.
            Engine.Step();
            score = Play.Find<ScoreManager>();
            victory = Play.Field<GameObject>(score, "victoryPanel");
            World.RunUntil(() => victory.activeSelf, 15f);
            Assert.True(Play.Field<GameObject>(score, "victoryMode_Cleared").activeSelf);
            Assert.Equal(1000000.ToString("N0"), Play.Text(score, "victoryScore"));
        }

        [Fact]
        public void TheHudTakesItsFrameFromTheAspectAndFollowsTheShip()
        {
            // 1024 × 768 is 4:3, giving Frame4_3.
            Screen.SetResolution(1024, 768, FullScreenMode.Windowed, 60);
            Play.Level("30 5a");
            Engine.Step();
            var hud = Play.Find<HUDManager>();
            Assert.Equal("Frame4_3", Play.Field<Image>(hud, "frameImage").sprite.name);
            // 2520 × 1080 is 2.33, the 21:9 ratio, giving Frame21_9.
            Screen.SetResolution(2520, 1080, FullScreenMode.Windowed, 60);
            Play.Level("30 5a", ship: 1);
            Engine.RunSeconds(0.6f);
            hud = Play.Find<HUDManager>();
            Assert.Equal("Frame21_9", Play.Field<Image>(hud, "frameImage").sprite.name);
            // Ship index 1 starts with shield 1 and three specials.
            Assert.Equal(new[] { "Shield", "Active", "1", "Ready", "3" }, new[] { "shieldName", "shieldStatus", "shieldNumber", "specialStatus", "specialNumber" }.Select(f => Play.Text(hud, f)));
            // Puts the screen at 1920 × 1080 in a full-screen window for what follows.
            Screen.SetResolution(1920, 1080, FullScreenMode.FullScreenWindow, 60);

            // The blink pair swaps on every beat.
            var blink = Play.Field<Image>(hud, "hudBlink1").gameObject;
            var metronome = Play.Find<MetronomePro>();
            // Compares the blink state on tick 1 with that on tick 2.
            World.RunUntil(() => metronome.CurrentTick == 1, 2f);
            bool was = blink.activeSelf;
            World.RunUntil(() => metronome.CurrentTick == 2, 1f);
            Assert.NotEqual(was, blink.activeSelf);
            World.NoErrors();
        }

        /// <summary>
        /// Shorthand so the lambdas above can call Field without the Play prefix.
        /// </summary>
        static T Field<T>(object o, string field) { return Play.Field<T>(o, field); }
    }
}
