// Jobs 22 and 24-26: the game scene's pause menu, intro and caves, tutorials and effects.
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test starts a level with Play.Level and drives the scene through simulated frames,
    /// waiting on a condition with World.RunUntil under a time limit or for a fixed span with
    /// Engine.RunSeconds, then checks scene objects and private fields read through Play.Field.
    /// </summary>
    public class GameSceneExtrasTests
    {
        /// <summary>
        /// Invokes the button's onClick listeners directly rather than simulating a pointer press,
        /// so the handler runs at once, within the current frame.
        /// </summary>
        static void Click(string button) { GameObject.Find(button).GetComponent<Button>().onClick.Invoke(); }

        /// <summary>
        /// Presses Start and waits up to a second for the static PauseMenuManager.pause flag, so
        /// later clicks land on an open menu.
        /// </summary>
        static void Pause()
        {
            Input.PressButton("Start");
            World.RunUntil(() => PauseMenuManager.pause, 1f);
        }

        /// <summary>
        /// Waits for both the scene name and a false TransitionManager.isTransitioning, since the
        /// name alone can match while the transition is still running; up to 6 s are allowed.
        /// </summary>
        static void Transition(string scene)
        {
            World.RunUntil(() => SceneManager.GetActiveScene().name == scene && !TransitionManager.isTransitioning, 6f);
        }

        /// <summary>
        /// The level's one pulse sits on tick 30; pausing, resuming, the settings, restarting and
        /// leaving to the main menu or the level editor are all checked in one run.
        /// </summary>
        [Fact]
        public void StartPausesAndResumesAndThePauseMenuLeadsToItsScenes()
        {
            Play.Level("30 5a");
            var pause = Play.Find<PauseMenuManager>();
            var metronome = Play.Find<MetronomePro>();
            // Waits for the music to play and the metronome to pass its first tick, so the pause
            // interrupts a running song rather than the lead-in.
            World.RunUntil(() => Play.Music.isPlaying && metronome.CurrentTick > 0, 2f);
            Input.PressButton("Start");
            World.RunUntil(() => PauseMenuManager.pause, 1f);
            // Pausing sets Time.timeScale to 0 and stops both the music and the metronome.
            Assert.Equal(0f, Time.timeScale);
            Assert.False(Play.Music.isPlaying || metronome.active);
            Assert.True(Play.Field<GameObject>(pause, "mainPanel").activeSelf);
            // Song time and tick are taken after pausing and compared after one more simulated
            // second; any change would mean playback or ticking went on under the menu.
            float songTime = Play.Music.time;
            int tick = metronome.CurrentTick;
            Engine.RunSeconds(1f);
            Assert.Equal(songTime, Play.Music.time);
            Assert.Equal(tick, metronome.CurrentTick);
            Input.PressButton("Start");
            // The second Start resumes, and the wait ends only when the flag, the music and the
            // metronome are all back.
            World.RunUntil(() => !PauseMenuManager.pause && Play.Music.isPlaying && metronome.active, 1f);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Play.Field<GameObject>(pause, "mainPanel").activeSelf);

            // A request during the 0.2 s music fade is dropped. In the pause menu, the settings write the preferences at once.
            Input.PressButton("Start");
            // 0.3 s is past the 0.2 s fade, so the press, had it been taken, would have opened the
            // menu by now.
            Engine.RunSeconds(0.3f);
            Assert.False(PauseMenuManager.pause);
            Pause();
            Click("Settings");
            Play.Field<Slider>(pause, "masterVolumeSlider").value = 0.3f;
            Play.Field<Toggle>(pause, "depthPerceptionToggle").isOn = false;
            Play.Field<Toggle>(pause, "shipFireSound").isOn = false;
            // The slider is stored as a float, the two toggles as the strings "false", not as
            // numbers.
            Assert.Equal(0.3f, PlayerPrefs.GetFloat("MasterVolume"));
            Assert.Equal("false", PlayerPrefs.GetString("depthPerception"));
            Assert.Equal("false", PlayerPrefs.GetString("shipFireSound"));
            // Closing the settings gives the left buttons their navigation back.
            Click("Settings");
            // After the second Settings click, Resume's navigation mode reads Automatic again.
            Assert.Equal(Navigation.Mode.Automatic, GameObject.Find("Resume").GetComponent<Button>().navigation.mode);

            // Restart and Menu each need a confirm click; NotSame then shows the scene was loaded
            // anew with a fresh PauseMenuManager, not reset in place.
            Click("Restart");
            Click("RestartConfirm");
            Transition("GameScene");
            Assert.NotSame(pause, Play.Find<PauseMenuManager>());
            // A community level has no ReturnToLevelEditorPanel; Assert.False takes the GameObject
            // through Unity's implicit bool conversion, which is false for a null result of Find.
            Assert.False(GameObject.Find("ReturnToLevelEditorPanel"));
            Pause();
            Click("Menu");
            Click("MenuConfirm");
            Transition("MainMenu");

            // With the level typed _levelEditor, the pause menu offers ReturnToLevelEditor, and
            // clicking it must end in the LevelEditor scene.
            Play.Level("30 5a", LevelType._levelEditor);
            Engine.Step();
            Pause();
            Click("ReturnToLevelEditor");
            Transition("LevelEditor");
            // Checks the run for logged errors once the case is over.
            World.NoErrors();
        }

        [Fact]
        public void TheIntroHandsOverToTheTunnelOfTheLevelsCaves()
        {
            // The header sets CaveSpeed 30 and CaveTypes 0/1, which the speeds and cave lengths
            // below are checked against.
            Level level = Play.Level("30 5a");
            var pc = Play.Find<PlayerController>();
            Engine.Step();
            // One frame in, player input is still off while the intro runs.
            Assert.False(Play.Field<bool>(pc, "inputEnabled"));
            World.RunUntil(() => IntroStuff.introEnded, 3f);
            // The asteroid moves at the cave speed, negated along z: -30 from CaveSpeed 30.
            Assert.Equal(-30f, GameObject.Find("Asteroid").GetComponent<Rigidbody>().velocity.z);
            // Waits up to 5 s for PlayerController's inputEnabled field.
            Play.InputEnabled();

            // Cave particles: one system per particle type of the level, at its cave speed, emitting after the phase shift.
            var particles = Play.Find<CaveParticles>().GetComponentsInChildren<ParticleSystem>();
            // Waits for every system's emission to be on, since the systems exist before they
            // emit.
            World.RunUntil(() => particles.All(p => p.emission.enabled), 2f);
            // The header's CaveParticles line lists two types, so two systems, compared by
            // material name in child order.
            Assert.Equal(new[] { "Dust", "Embers" }, particles.Select(p => p.GetComponent<ParticleSystemRenderer>().sharedMaterial.name));
            // Each system's z velocity multiplier is the negated cave speed, as with the asteroid.
            Assert.All(particles, p => Assert.Equal(-30f, p.velocityOverLifetime.zMultiplier));
            // Expected rate: 20 / 2 = 10, times 30 = 300, times 1.5 = 450 particles a second.
            Assert.All(particles, p => Assert.Equal(20f / 2 * 30 * 1.5f, p.emission.rateOverTime.constant));

            // The tunnel: caves of the level's types, end to end, at the cave speed.
            Engine.RunSeconds(4f);
            // Only moving, non-kinematic bodies tagged Cave count, sorted by z so neighbours in
            // the array are neighbours in the tunnel.
            var caves = Play.All<Rigidbody>().Where(r => r.CompareTag("Cave") && !r.isKinematic).OrderBy(r => r.transform.position.z).ToArray();
            Assert.True(caves.Length >= 4);
            // The test takes caves whose names start with Cave0 as 20 long and all others as 30.
            float[] lengths = caves.Select(c => c.name.StartsWith("Cave0") ? 20f : 30f).ToArray();
            // Starts at 1 because each cave is compared with the one before it.
            for (int i = 1; i < caves.Length; i++)
            {
                Assert.Equal(-30f, caves[i].velocity.z);
                // Centre distance less half of each length must be near zero: a 20 cave next to a
                // 30 cave needs centres 25 apart, so 24.3 to 25.7 passes.
                Assert.InRange(caves[i].transform.position.z - caves[i - 1].transform.position.z - (lengths[i] + lengths[i - 1]) / 2, -0.7f, 0.7f);
            }
            // The rotating part of the nearest cave has already turned away from identity.
            Assert.NotEqual(Quaternion.identity, caves[0].GetComponentInChildren<AsteroidCaveRotate>().transform.localRotation);
            // The asteroid must be gone within 5 s, at which point Find gives null.
            World.RunUntil(() => GameObject.Find("Asteroid") == null, 5f);
            World.NoErrors();
        }

        [Fact]
        public void TutorialsPauseOnTheirCaptionsUntilEAndLockThenUnlockTheShip()
        {
            // The control tutorial locks both weapons.
            Play.Level("30 5a", LevelType._tutorial_control);
            Engine.RunSeconds(0.5f);
            var ship = Play.Find<PlayerController>().playerShip;
            Assert.False(ship.canShoot || ship.canSpecialAttack);

            // The enemies tutorial enables shooting but keeps the special attack locked.
            Play.Level("30 5a", LevelType._tutorial_enemies);
            var captions = Play.Find<CaptionSystem>();
            Engine.RunSeconds(0.5f);
            ship = Play.Find<PlayerController>().playerShip;
            Assert.True(ship.canShoot);
            Assert.False(ship.canSpecialAttack);
            // The first caption shows on tick 3, and the game then pauses.
            World.RunUntil(() => captions.active, 4f);
            Assert.Equal(3, Play.Find<MetronomePro>().CurrentTick);
            World.RunUntil(() => PauseMenuManager.pause, 1f);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("Enemies", Play.Text(captions, "captionTitle"));
            string text = LocalizationManager.instance.GetLocalizedValue("caption_enemies_intro");
            // The caption text changes while Time.timeScale is 0, so its filling does not depend
            // on scaled time.
            World.RunUntil(() => Play.Text(captions, "captionText") == text, 3f);
            // Two more seconds pass with the caption still up: it does not close on its own.
            Engine.RunSeconds(2f);
            Assert.True(captions.active);
            // E is pressed on every frame of the wait until the caption closes, so a press made
            // before the caption accepts input is repeated.
            World.RunUntil(() => { Input.PressKey(KeyCode.E); return !captions.active; }, 3f);
            // Closing the caption unpauses and restores timeScale 1.
            World.RunUntil(() => !PauseMenuManager.pause && Time.timeScale == 1f, 1f);

            // By the next caption both weapons are unlocked.
            World.RunUntil(() => captions.active, 8f);
            Assert.True(ship.canSpecialAttack && ship.canShoot);
            Assert.Equal("Special attack", Play.Text(captions, "captionTitle"));
            World.NoErrors();
        }

        [Fact]
        public void EffectsFollowTheSkinTheSpectrumTheProfileAndTheVolumes()
        {
            // The skin and both volumes are set after the level starts loading but before any
            // frame runs.
            Play.Level("6 5a");
            var skin = ScriptableObject.CreateInstance<Skin>();
            skin.musicVFXGameScene = new Material { name = "Neon" };
            SkinScript.activeSkinShip = skin;
            PlayerPrefs.SetFloat("MasterVolume", 0.8f);
            PlayerPrefs.SetFloat("EffectsVolume", 0.5f);
            // The MusicVFX object is reached through IntroStuff's musicVFX field and checked once
            // it is active.
            var vfx = Play.Field<GameObject>(Play.Find<IntroStuff>(), "musicVFX").GetComponent<MusicVFX>();
            World.RunUntil(() => vfx.isActiveAndEnabled && Play.Music.isPlaying, 3f);
            var line = Play.Field<LineRenderer>(vfx, "lrLeftUp");
            Assert.Equal("Neon", line.sharedMaterial.name);
            // At least one of the line's 64 points (indices 0 to 63) must rise more than 0.05
            // above y = -2 while the music plays.
            World.RunUntil(() => Enumerable.Range(0, 64).Any(i => line.GetPosition(i).y > -2f + 0.05f), 1f);

            Bloom bloom;
            Assert.True(Play.Find<PostProcessVolume>().profile.TryGetSettings(out bloom));
            // Bloom, Vignette and ChromaticAberration intensities come from the same profile: 4,
            // 0.35 and 0.2.
            Assert.Equal(4f, bloom.intensity.value);
            Assert.Equal(0.35f, Play.Find<PostProcessVolume>().profile.GetSetting<Vignette>().intensity.value);
            Assert.Equal(0.2f, Play.Find<PostProcessVolume>().profile.GetSetting<ChromaticAberration>().intensity.value);

            var sfx = Play.Find<GameSceneSFX>().GetComponent<AudioSource>();
            World.RunUntil(() => sfx.oneShots.Any(s => s.clip.name == "hit"), 6f);
            // 0.4 is 0.8 × 0.5, the master and effects volumes set above, compared to 4 decimal
            // places.
            Assert.Equal(0.4f, sfx.oneShots.First(s => s.clip.name == "hit").volume, 4);

            // The bounce line swaps colour on every tick.
            var bounce = Play.Field<Image>(Play.Find<BounceLine>(), "linea");
            // Colour and tick are taken together, then compared after exactly one more tick.
            Color before = bounce.color;
            int tick = Play.Find<MetronomePro>().CurrentTick;
            World.RunUntil(() => Play.Find<MetronomePro>().CurrentTick == tick + 1, 1f);
            Assert.NotEqual(before, bounce.color);
            World.NoErrors();
        }
    }
}
