// Builds the scene "GameScene" as its scene file would: objects, components, inspector values and wiring.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// GameScene creates the game scene's objects in order, then fills each one's values. The main
    /// flow is: managers and the music source with its metronome, enemy prefabs for the spawner,
    /// player ships for the PlayerController, the rear Destroyer, GameManager's test level, then
    /// the score, HUD, pause and caption UIs in helper methods, and last the intro, caves and
    /// effects. Objects are created before the Set chains that pass them to one another. Shared
    /// values are the lane grids, the layer constants and their masks.
    /// </summary>
    public static class GameScene
    {
        /// <summary>
        /// Layers 8, 9 and 10 give masks 256, 512 and 1024.
        /// </summary>
        public const int EnemiesLayer = 8, PlayerLayer = 9, OrbsLayer = 10;
        const int EnemiesMask = 1 << EnemiesLayer;
        /// <summary>
        /// The spawner grid sits at this depth, and the spawner's velocity tables end at this same
        /// value.
        /// </summary>
        const float SpawnZ = 50f;

        // The level the inspector holds for plays started without a level (SongsArray.currentLevel null).
        const string TestLevel = "Title: Test\nAuthor: Dev\nSongFile: test.wav\nSongName: Test\nSongArtist: Dev\nDuration: 0:30\n" +
            "BeatDelay: 1\nBeatOffset: 0\nBPM: 120\nDificulty: Medium\nCaveSpeed: 30\nCaveTypes: 0/1\nCaveParticles: 0\nEnemiesSpawn:\n8 5a\n12 4c 6d\n16 5b";

        /// <summary>
        /// Build creates everything for one load of the scene. Each call makes new objects,
        /// materials and clips.
        /// </summary>
        public static void Build()
        {
            // Start runs in creation order: GameManager first, as it sets the level the others read.
            var gm = Inspector.Add<GameManager>("GameManager", null);
            Inspector.Add<EventSystem>("EventSystem", null);

            // Music source: the song, the metronome and its player; the ticks are wired as the inspector did.
            var music = Inspector.Add<AudioSource>("MusicSource", null);
            var metronome = music.gameObject.AddComponent<MetronomePro>();
            var musicPlayer = music.gameObject.AddComponent<MetronomePro_Player>();
            musicPlayer.songAudioSource = music;
            // Listeners name GameManager methods by string, so these four names have to match its
            // methods as written.
            metronome.onTick.AddPersistentListener(gm, "Beat1");
            metronome.onEvenTick.AddPersistentListener(gm, "Beat2");
            metronome.onOddTick.AddPersistentListener(gm, "Beat2Alt");
            metronome.onHalfTick.AddPersistentListener(gm, "Beat05");

            var sfx = Inspector.Add<GameSceneSFX>("GameSceneSFX", null);
            // This source sits on GameSceneSFX's own object, and every clip below is passed to
            // GameSceneSFX under its own name.
            sfx.Set("audioSource", sfx.gameObject.AddComponent<AudioSource>());
            foreach (string clip in new[] { "hit", "exploder_beep", "exploder_explosion", "explosion_enemy", "explosion_playerDeath", "explosion_shieldBreak",
                "explosion_hullBreak", "star1", "star2", "star3", "ship1Special", "ship2Special", "ship3Special" })
                sfx.Set(clip, Boot.Clip(clip, 0.3f));

            var camera = Inspector.Add<Camera>("PlayerCamera", null);
            camera.tag = "MainCamera";
            // The camera sits 0.8 above and 4 behind the centre lane, whose position is (0, 0.25,
            // 0).
            camera.transform.position = new Vector3(0f, 0.8f, -4f);
            var cameraAnim = camera.gameObject.AddComponent<Animator>();
            var hudCamera = Inspector.Add<Camera>("HUDCamera", null);
            var hud = Inspector.Add<Canvas>("HUDCanvas", null);
            Transform ui = hud.transform;

            // Both grids have nine lanes, one at z = 0 for the player and one at z = 50 where
            // enemies spawn.
            Transform[] playerGrid = Grid("PlayerGrid", 0f), spawnGrid = Grid("SpawnerGrid", SpawnZ);
            var spawner = Inspector.Add<EnemiesSpawner>("EnemiesSpawner", null);
            var score = Inspector.Add<ScoreManager>("ScoreManager", ui);
            var hudManager = Inspector.Add<HUDManager>("HUDManager", ui);
            var pause = Inspector.Add<PauseMenuManager>("PauseMenu", ui);
            var captions = Inspector.Add<CaptionSystem>("CaptionSystem", ui);
            var pc = Inspector.Add<PlayerController>("PlayerController", null);
            // Index 4 is Lane5, the middle of the keypad at (0, 0.25, 0), so the player starts in
            // the centre lane.
            pc.transform.position = playerGrid[4].position;
            var intro = Inspector.Add<IntroStuff>("IntroStuff", null);
            var caves = Inspector.Add<CaveSpawner>("CaveSpawner", null);
            caves.transform.position = new Vector3(0f, 0.25f, 120f);
            var caveParticles = Inspector.Add<CaveParticles>("CaveParticles", null);

            // ---- Enemies (a-i in the level format) and what they spawn
            Enemy[] enemies = {
                EnemyPrefab<Enemy1>("Enemy1", 2, true, true), EnemyPrefab<EnemyRock>("EnemyRock", 20, false, false),
                EnemyPrefab<EnemyAlternator>("EnemyAlternator", 1, true, true), EnemyPrefab<EnemyCircularStraight>("EnemyCircularStraight", 1, true, true),
                EnemyPrefab<EnemyCircularReverse>("EnemyCircularReverse", 1, true, true), EnemyPrefab<EnemyDisabler>("EnemyDisabler", 1, true, true),
                EnemyPrefab<EnemyEnergyOrb>("EnemyEnergyOrb", 1, true, true), EnemyPrefab<EnemyRetractor>("EnemyRetractor", 1, true, true),
                EnemyPrefab<EnemySplitter>("EnemySplitter", 1, true, true) };
            // Mat makes a new material, so the emission colour is set only on this Enemy1 body and
            // not on any other renderer.
            var body = Rend("Body", enemies[0].transform, Mat("EnemyBody", Color.green));
            body.sharedMaterial.SetColor("_EmissionColor", Color.green);
            enemies[1].Set("rotationTransform", Inspector.Node("Rock", enemies[1].transform).transform);
            var doors = enemies[2].gameObject.AddComponent<Animator>();
            // Each clip event names a clip, a time and a method, here the door state switches for
            // the alternator.
            doors.AddClipEvent("OpenDoor", 0.1f, "DoorIsOpenTrue");
            doors.AddClipEvent("CloseDoor", 0f, "DoorIsOpenFalse");
            enemies[2].Set("anim", doors);
            // Indices 3 and 4 are the circular straight and reverse enemies, which get the same
            // parts and lane change speed of 0.25.
            for (int i = 3; i <= 4; i++)
                enemies[i].Set("anim", enemies[i].gameObject.AddComponent<Animator>()).Set("lineRend", Inspector.Add<LineRenderer>("Line", enemies[i].transform))
                    .Set("enemiesLayerMask", (LayerMask)EnemiesMask).Set("center", Inspector.Node("Center", enemies[i].transform).transform)
                    .Set("previewSphere", Inspector.Node("PreviewSphere", enemies[i].transform).transform).Set("laneChangeSpd", 0.25f);
            // The same Locker setup runs on both a standalone prefab and the disabler's own child,
            // so both carry identical EnemyDisablerLocker values.
            enemies[5].Set("anim", enemies[5].gameObject.AddComponent<Animator>()).Set("laneLockerPrefab", Locker(Inspector.Prefab("Locker").transform))
                .Set("laneLockerCurrent", Locker(Inspector.Node("Locker", enemies[5].transform).transform));
            // EnemyPrefab put the energy orb on layer 8 with the Enemy tag. Moving it to layer 0
            // and Untagged takes it out of EnemiesMask (256) and out of the projectile mask
            // (1280).
            enemies[6].gameObject.layer = 0;
            enemies[6].tag = "Untagged";
            // The orb is not added to the enemies array, so the spawner never holds it as a type.
            // It reaches the scene only as the retractor's orbPrefab.
            var orb = EnemyPrefab<EnemyRetractorOrb>("EnemyRetractorOrb", 1, false, false);
            // The retractor's orbs have no lane of their own: they sit in a layer that only the shots look at.
            Object.DestroyImmediate(orb.GetComponent<Rigidbody>());
            orb.gameObject.layer = OrbsLayer;
            // GetComponent<Collider> finds the SphereCollider that EnemyPrefab added, with radius
            // 0.4 as a trigger.
            orb.Set("sphereCollider", orb.GetComponent<Collider>()).Set("deploymentMovement", AnimationCurve.Linear(0f, 0f, 1f, 1f)).Set("deploymentDuration", 0.3f);
            enemies[7].Set("orbPrefab", orb.transform).Set("centralCore", Inspector.Node("Core", enemies[7].transform).transform)
                .Set("sphereCollider", enemies[7].GetComponent<Collider>()).Set("arrowLit", Mat("ArrowLit", Color.white)).Set("arrowUnlit", Mat("ArrowUnlit", Color.gray));
            foreach (string arrow in new[] { "arrowRight1", "arrowRight2", "arrowLeft1", "arrowLeft2" })
                enemies[7].Set(arrow, Rend(arrow, enemies[7].transform, null));
            foreach (string side in new[] { "R", "L" })
            {
                // The halves give no score but still break the combo. Side "R" gives
                // EnemySplitterR, passed as duplicatePrefabR, and likewise for "L".
                var half = EnemyPrefab<EnemySplitter_Duplicate>("EnemySplitter" + side, 1, false, true);
                half.Set("chunks", Inspector.Add<ParticleSystem>("Chunks", half.transform));
                enemies[8].Set("duplicatePrefab" + side, half.gameObject);
            }

            GameObject tracker = Inspector.Prefab("EnemyTracker");
            tracker.AddComponent<Rigidbody>();
            var lanes = new List<EnemyTracker.RendersList>();
            // There is one list per lane, each holding a single renderer with its own material.
            // The nine entries follow the nine grid lanes, Lane1 to Lane9.
            for (int i = 0; i < 9; i++) lanes.Add(new EnemyTracker.RendersList(new List<Renderer> { Rend("Lane" + (i + 1), tracker.transform, Mat("TrackerLane", Color.white)) }));
            var enemyTracker = tracker.AddComponent<EnemyTracker>();
            enemyTracker.velocityCurve = new AnimationCurve();
            enemyTracker.beenTracked = new List<Transform>();
            enemyTracker.Set("laneRends", lanes).Set("upcay", 2f).Set("decay", 2f).Set("enemiesLayerMask", (LayerMask)EnemiesMask);

            spawner.grid = spawnGrid;
            spawner.enemyTypeScripts = enemies;
            // enemyTypes is built from enemyTypeScripts in the same order, so index k in both
            // arrays is the same enemy.
            spawner.enemyTypes = System.Array.ConvertAll(enemies, e => e.transform);
            // Each table runs from the first component 0 to SpawnZ (50). Second values go 8→10 on
            // easy, 10→14 on medium and 12→18 on hard.
            spawner.enemyVelocityEasy = new[] { new Vector2(0f, 8f), new Vector2(SpawnZ, 10f) };
            spawner.enemyVelocityMedium = new[] { new Vector2(0f, 10f), new Vector2(SpawnZ, 14f) };
            spawner.enemyVelocityHard = new[] { new Vector2(0f, 12f), new Vector2(SpawnZ, 18f) };
            spawner.Set("scoreManager", score).Set("sfx", sfx).Set("metronomePro", metronome).Set("trackerPrefab", tracker)
                .Set("preSpawnParticles", Inspector.Prefab("WarningParticles").AddComponent<ParticleSystem>().gameObject).Set("enemiesLayerMask", (LayerMask)EnemiesMask);

            // ---- Player: three ships, their shots, specials and mini ships
            GameObject hitParticles = Inspector.Prefab("LaserHitParticles");
            hitParticles.AddComponent<ParticleSystemRenderer>();
            GameObject shot = Inspector.Prefab("Projectile");
            shot.AddComponent<Rigidbody>();
            shot.AddComponent<Skineable>();
            var projectile = shot.AddComponent<Projectile>();
            // Shift binds tighter than |, so this is 256 | 1024 = 1280. Shots see enemies and
            // retractor orbs, but not layer 0 or the player layer.
            projectile.enemiesLayerMask = EnemiesMask | 1 << OrbsLayer;
            projectile.laserHitParticles = hitParticles;
            projectile.particleMat = Mat("LaserHit", Color.cyan);
            projectile.trailRenderer = shot.AddComponent<TrailRenderer>();
            projectile.laneLockSpeed = 0.3f;
            projectile.laneLockDecider = 1.5f;
            projectile.proyectileSpeed = 40f;
            projectile.proyectileDamage = 1f;
            GameObject laser = Inspector.Prefab("MiniShipLaser");
            laser.AddComponent<LineRenderer>();
            // One ShipParts instance is shared, so all three ships get the same projectile, laser,
            // mini ship, debris and explosion prefabs.
            var parts = new ShipParts { projectile = shot.transform, laser = laser, mini = Inspector.Prefab("MiniShip"), debris = Inspector.Prefab("ShipDebris"), explosion = Inspector.Prefab("ShipExplosion") };

            // The special canvas trigger is 4x4x2 and the rocket trigger 0.8x0.8x2. Both carry a
            // Destroyer with givePoints set.
            GameObject specialCanvas = Special("SpecialAttackCanvas", new Vector3(4f, 4f, 2f));
            Inspector.Add<Image>("Image", specialCanvas.transform);
            GameObject rocket = Special("RocketSpecial", new Vector3(0.8f, 0.8f, 2f));
            rocket.AddComponent<Skineable>();
            // Special charges are 1 for ship 1 and 3 for ships 2 and 3. Only ships 1 and 3 get a
            // duration and velocity curve.
            var ship1 = ShipPrefab<PlayerShip1>("PlayerShip1", parts).Set("specialAttackCanvas", specialCanvas).Set("specialAttackDuration", 2f)
                .Set("specialAttackVelocity", AnimationCurve.Linear(0f, 0f, 1f, 1f)).Set("specialAttackCharges", 1);
            var ship2 = ShipPrefab<PlayerShip2>("PlayerShip2", parts).Set("specialAttackCharges", 3);
            var ship3 = ShipPrefab<PlayerShip3>("PlayerShip3", parts).Set("specialAttackPrefab", rocket).Set("specialAttackDuration", 1.5f)
                .Set("specialAttackVelocity", AnimationCurve.Linear(0f, 0f, 1f, 1f)).Set("laneLockDecider", 1.5f).Set("laneLockSpeed", 0.2f).Set("specialAttackCharges", 3);
            ship3.Set("animator", ship3.gameObject.AddComponent<Animator>());

            // The HUD skin is a Skineable under the HUD canvas, apart from the one on each ship.
            pc.publicSkineable = Inspector.Add<Skineable>("HUDSkin", ui);
            pc.sfx = sfx;
            // ships keeps the order ship1, ship2, ship3, and grid is the player grid at z = 0.
            pc.Set("metronome", music.gameObject).Set("gameManager", gm).Set("scoreManager", score).Set("playerCamera", camera.transform).Set("HUDCamera", hudCamera.transform)
                .Set("ships", new[] { ship1.transform, ship2.transform, ship3.transform }).Set("grid", playerGrid).Set("snapToLane", 0.02f).Set("speedBufferMultiplier", 4f)
                .Set("shipTiltForce", 3f).Set("shipTiltLookDistance", 5f).Set("shipTiltLookAcceleration", 0.2f).Set("shipCameraSpeed", 5f)
                .Set("shipCameraTiltAcceleration", 0.1f).Set("shipCameraTiltForce", 5f).Set("HUDCameraTiltAcceleration", 0.1f).Set("HUDCameraTiltForce", 5f);

            // The Destroyer behind the ship: caves, passed enemies and energy orbs end there.
            var destroyer = Inspector.Add<Destroyer>("Destroyer", null);
            // At z = -10 and y = 0.25, the Destroyer lines up with the centre lane, 10 units
            // behind the player.
            destroyer.transform.position = new Vector3(0f, 0.25f, -10f);
            Trigger(destroyer.gameObject, new Vector3(8f, 8f, 1f));
            // The chained assignment sets all three flags true. Unlike the Special carriers,
            // givePoints is not set here.
            destroyer.caves = destroyer.enemies = destroyer.bullets = true;
            destroyer.Set("scoreManager", score).Set("enemiesSpawner", spawner).Set("HUD", hudManager);

            // The level is imported from the TestLevel text under the name "test.txt". Its song is
            // then replaced by a 30-second silent clip, matching the text's 0:30 duration.
            var level = LevelLogic.ImportLevel("test.txt", TestLevel);
            level.song = Boot.Clip("test", 30f);
            var backgrounds = new[] { Boot.Sprite("Background1"), Boot.Sprite("Background2") };
            gm.Set("pauseMenuManager", pause).Set("metronome_Player", musicPlayer).Set("metronome", metronome).Set("enemiesSpawner", spawner)
                .Set("backgroundImage", Inspector.Add<Image>("Background", ui)).Set("backgroundImages", backgrounds).Set("songStartDelay", 1f).Set("testLevelPublic", level);

            // The UI helpers run after every object they link is created: score, spawner, pause,
            // captions and the player.
            BuildScore(score, ui, metronome, sfx, spawner, gm, pause, music, camera, hudCamera, hud);
            BuildHud(hudManager, hudCamera);
            BuildPause(pause, gm, spawner, intro, musicPlayer, captions, music);
            BuildCaptions(captions, pause, score, pc);

            // ---- Intro, tunnel and cave particles
            var introAnim = intro.gameObject.AddComponent<Animator>();
            // Three events on the StartIntro clip fire at 0.2, 1 and 1.5.
            introAnim.AddClipEvent("StartIntro", 0.2f, "AsteroidAnimStarted");
            introAnim.AddClipEvent("StartIntro", 1f, "PhaseShift");
            introAnim.AddClipEvent("StartIntro", 1.5f, "AsteroidAnimEnd");
            intro.ass = intro.gameObject.AddComponent<AudioSource>();
            GameObject asteroid = Inspector.Node("Asteroid");
            asteroid.AddComponent<Rigidbody>();
            // The asteroid's model is at 1/100 scale: its fake caves are laid at fakeCavesDensity percent of their length.
            Transform fakeStart = Inspector.Node("FakeCavesStart", asteroid.transform).transform, fakeEnd = Inspector.Node("FakeCavesEnd", asteroid.transform).transform;
            // The two fake-cave markers sit at local z -1 and +1 on the asteroid, at the centre
            // lane's height of 0.25.
            fakeStart.localPosition = new Vector3(0f, 0.25f, -1f);
            fakeStart.localScale = Vector3.one * 0.01f;
            fakeEnd.localPosition = new Vector3(0f, 0.25f, 1f);
            var music3D = Inspector.Node("MusicVFX");
            intro.Set("caveSpawner", caves).Set("playerController", pc).Set("caveParticles", caveParticles).Set("anim", introAnim).Set("cameraAnim", cameraAnim)
                .Set("musicVFX", music3D).Set("stars", Inspector.Add<ParticleSystem>("Stars", null)).Set("asteroid", asteroid)
                .Set("asteroid_tapa", Inspector.Node("AsteroidLid", asteroid.transform)).Set("background", Inspector.Node("BlackBackground"))
                .Set("passby_Ship", Boot.Clip("passby_Ship", 2f)).Set("passby_UFO", Boot.Clip("passby_UFO", 2f)).Set("passby_Rocket", Boot.Clip("passby_Rocket", 2f))
                .Set("phaseShift", Boot.Clip("phaseShift", 1f)).Set("fakeCaves", new[] { fakeStart, fakeEnd }).Set("fakeCavesDensity", 1f);

            // caveTypesLenths is read in step with caveTypes, so 20 and 30 must match the lengths
            // given to each Cave call in the same order.
            caves.caveTypes = new List<Transform> { Cave("Cave0", 20f), Cave("Cave1", 30f) };
            caves.caveTypesLenths = new List<float> { 20f, 30f };
            caves.Set("introStuff", intro).Set("asteroidLastFakeCave", fakeEnd).Set("caveParticles", caveParticles);
            var dust = Inspector.Add<ParticleSystem>("CaveDust", caveParticles.transform);
            dust.gameObject.AddComponent<ParticleSystemRenderer>();
            var emission = dust.emission;
            // The emission module is a struct wrapper, and setting its rate writes through to the
            // dust particle system.
            emission.rateOverTime = 20f;
            caveParticles.Set("particleSystemPrefab", dust)
                .Set("particleMats", new List<Material> { Mat("Dust", Color.gray), Mat("Sparks", Color.yellow), Mat("Embers", Color.red) });

            // ---- Effects
            var vfx = music3D.AddComponent<MusicVFX>();
            // pointCount is 64, and the lines below are sized against it.
            vfx.Set("playerController", pc).Set("musicSource", music).Set("centralAnchor", 0.5f).Set("leftAnchor", 6f).Set("rightAnchor", 6f).Set("height", -2f)
                .Set("pointCount", 64).Set("normalizationTarget", 0.5f).Set("normalizationStrength", 5f).Set("normalizationMultiplier", 2f).Set("upcay", 0.5f).Set("decay", 0.1f);
            foreach (string line in new[] { "lrLeftUp", "lrLeftDown", "lrLeftCenter", "lrLeftCenter2", "lrRightUp", "lrRightDown", "lrRightCenter", "lrRightCenter2" })
            {
                var lr = Inspector.Add<LineRenderer>(line, music3D.transform);
                // For example, "lrLeftCenter" gets 128 positions and "lrLeftUp" gets 64.
                lr.positionCount = line.Contains("Center") ? 128 : 64;
                // Mat is called inside the loop, so each of the eight lines gets its own material.
                lr.sharedMaterial = Mat("MusicVFX", Color.white);
                vfx.Set(line, lr);
            }

            var bounce = Inspector.Add<BounceLine>("BounceLine", ui);
            bounce.Set("anim", bounce.gameObject.AddComponent<Animator>()).Set("linea", bounce.gameObject.AddComponent<Image>()).Set("color1", Color.cyan)
                .Set("color2", Color.magenta).Set("color1Substitute", SkinMats.uiMat1).Set("color2Substitute", SkinMats.uiMat2);
            // Bounce is added to onTick beside GameManager's Beat1, so both run on each tick.
            metronome.onTick.AddPersistentListener(bounce, "Bounce");

            // The profile is created in code with three effects. PostProController then gets the
            // intensities it applies.
            var profile = ScriptableObject.CreateInstance<PostProcessProfile>();
            profile.AddSettings<Bloom>();
            profile.AddSettings<Vignette>();
            profile.AddSettings<ChromaticAberration>();
            var volume = Inspector.Add<PostProcessVolume>("PostProcessing", null);
            volume.sharedProfile = profile;
            volume.gameObject.AddComponent<PostProController>().Set("_bloomIntensity", 4f).Set("_bloomSoftKnee", 0.5f).Set("_bloomDiffusion", 7f)
                .Set("_vignetteIntensity", 0.35f).Set("_aberrationIntensity", 0.2f);
        }

        /// <summary>
        /// ShipParts groups the prefabs every ship shares, so ShipPrefab takes them in one
        /// argument.
        /// </summary>
        class ShipParts { public Transform projectile; public GameObject laser, mini, debris, explosion; }

        static Transform[] Grid(string name, float z)
        {
            Transform root = Inspector.Node(name).transform;
            var grid = new Transform[9];
            // Lanes 1-9 as on a keypad: 1-3 the bottom row, 7-9 the top, left to right.
            for (int i = 0; i < 9; i++)
            {
                grid[i] = Inspector.Node("Lane" + (i + 1), root).transform;
                // x = i % 3 - 1 and y = i / 3 - 0.75. For example, i = 0 gives (-1, -0.75), i = 4
                // gives (0, 0.25) and i = 8 gives (1, 1.25). Lanes are one unit apart.
                grid[i].position = new Vector3(i % 3 - 1, i / 3 - 0.75f, z);
            }
            return grid;
        }

        static Material Mat(string name, Color color)
        {
            // Every call returns a new material, so setting one's colour or emission never changes
            // another.
            var m = new Material { name = name };
            m.color = color;
            return m;
        }

        static MeshRenderer Rend(string name, Transform parent, Material material)
        {
            var r = Inspector.Add<MeshRenderer>(name, parent);
            // material may be null, as for the retractor's arrows.
            r.sharedMaterial = material;
            return r;
        }

        static void Trigger(GameObject go, Vector3 size)
        {
            var box = go.AddComponent<BoxCollider>();
            // Every object built with this helper gets a trigger box, never a solid collider.
            box.isTrigger = true;
            box.size = size;
        }

        static T EnemyPrefab<T>(string name, float health, bool addScore, bool breakCombo) where T : Enemy
        {
            // Each enemy starts on layer 8 with the Enemy tag and a Rigidbody. The caller
            // overrides this for the energy orb and the retractor orb.
            GameObject go = Inspector.Prefab(name);
            go.tag = "Enemy";
            go.layer = EnemiesLayer;
            go.AddComponent<Rigidbody>();
            var col = go.AddComponent<SphereCollider>();
            col.isTrigger = true;
            // The sphere is a trigger with radius 0.4, smaller than the one-unit spacing between
            // lanes.
            col.radius = 0.4f;
            var e = go.AddComponent<T>();
            e.health = health;
            e.addScore = addScore;
            e.breakCombo = breakCombo;
            e.damage = 1f;
            e.enemyColor = Color.red;
            // The curve and the stuck-object list start empty, not null.
            e.velocityCurve = new AnimationCurve();
            e.stickedStuff = new List<Transform>();
            return e;
        }

        static Transform Locker(Transform t)
        {
            // The translation curve runs from 1 down to 0 over one second. The player mask is 1 <<
            // 9 = 512, and the particle and trail arrays are empty.
            t.gameObject.AddComponent<EnemyDisablerLocker>().Set("translationAnimationCurve", AnimationCurve.Linear(0f, 1f, 1f, 0f)).Set("translationDuration", 1f)
                .Set("rotationAcceleration", 1f).Set("rotationMaxSpeed", 20f).Set("playerShipLayerMask", (LayerMask)(1 << PlayerLayer))
                .Set("particles", new ParticleSystem[0]).Set("trails", new TrailRenderer[0]);
            return t;
        }

        /// <summary>A special attack's carrier: a Destroyer that scores every enemy and energy orb it sweeps.</summary>
        static GameObject Special(string name, Vector3 size)
        {
            GameObject go = Inspector.Prefab(name);
            Trigger(go, size);
            var d = go.AddComponent<Destroyer>();
            // Unlike the rear Destroyer, caves is left unset and givePoints is set.
            d.enemies = d.bullets = d.givePoints = true;
            return go;
        }

        static T ShipPrefab<T>(string name, ShipParts p) where T : PlayerShip
        {
            GameObject go = Inspector.Prefab(name);
            go.tag = "Player";
            go.layer = PlayerLayer;
            // The ship trigger is 0.8x0.8x0.6. Health is 2 and shield is 1 on all three ships.
            Trigger(go, new Vector3(0.8f, 0.8f, 0.6f));
            var ship = go.AddComponent<T>();
            ship.health = 2f;
            ship.shield = 1f;
            var model = Rend("Model", go.transform, Mat("ShipBody", Color.white));
            var skin = go.AddComponent<Skineable>();
            // The skin pairs the model renderer with SkinMats.main1Mat.
            skin.Set("Rend_MatList", new List<Skineable.RendAndMat> { new Skineable.RendAndMat { rend = model, mat = SkinMats.main1Mat } });
            Transform left = Inspector.Node("ShooterL", go.transform).transform, right = Inspector.Node("ShooterR", go.transform).transform;
            // The shooters sit 0.3 to each side and 0.5 ahead of the ship's origin.
            left.localPosition = new Vector3(-0.3f, 0f, 0.5f);
            right.localPosition = new Vector3(0.3f, 0f, 0.5f);
            ship.Set("playerModel", model.gameObject).Set("skineable", skin).Set("proyectile", p.projectile).Set("shipAss", go.AddComponent<AudioSource>())
                .Set("shooters", new[] { left, right }).Set("shootSounds", new[] { Boot.Clip("shoot", 0.1f) }).Set("debrisPref", p.debris).Set("explosionPref", p.explosion)
                .Set("playerLight", Inspector.Add<Light>("Light", go.transform)).Set("lightMaxIntensity", 8f).Set("lightMinIntensity", 2f).Set("lightDecay", 0.1f).Set("lightUpcay", 0.5f)
                .Set("miniShipPrefab", p.mini).Set("miniShipSpawnPoint", Inspector.Node("MiniShipSpawn", go.transform).transform).Set("miniShipZPos", -0.5f)
                .Set("miniShipVelocity", AnimationCurve.Linear(0f, 0f, 1f, 1f)).Set("miniShipLaserPrefab", p.laser).Set("miniShipLaserCastSpeed", 150f);
            return ship;
        }

        static Transform Cave(string name, float length)
        {
            GameObject go = Inspector.Prefab(name);
            go.tag = "Cave";
            go.AddComponent<Rigidbody>();
            // The trigger sits at the cave's far end, so the Destroyer takes it once all of it has passed.
            Trigger(go, new Vector3(1f, 1f, 0.5f));
            // For Cave0, length 20 puts the trigger centre at z = 10. For Cave1, 30 puts it at z =
            // 15.
            go.GetComponent<BoxCollider>().center = new Vector3(0f, 0f, length / 2f);
            Inspector.Add<AsteroidCaveRotate>("Rock", go.transform);
            return go.transform;
        }

        /// <summary>
        /// s[0] needs a non-empty string. It is only called here with fixed lower-case names, so
        /// "menu" becomes "Menu".
        /// </summary>
        static string Upper(string s) { return char.ToUpper(s[0]) + s.Substring(1); }
        static Text Txt(string name, Transform parent) { return Inspector.Add<Text>(name, parent); }
        static GameObject Panel(string name, Transform parent) { return Inspector.Node(name, parent); }
        /// <summary>
        /// Each call adds a RectTransform to a new node.
        /// </summary>
        static RectTransform Rect(string name, Transform parent) { return Inspector.Node(name, parent).AddComponent<RectTransform>(); }

        static void BuildScore(ScoreManager s, Transform ui, MetronomePro metronome, GameSceneSFX sfx, EnemiesSpawner spawner, GameManager gm,
            PauseMenuManager pause, AudioSource music, Camera camera, Camera hudCamera, Canvas hud)
        {
            // Four end-of-level panels are made, and each button names the ScoreManager method it
            // calls.
            GameObject victory = Panel("VictoryPanel", ui), defeat = Panel("DefeatPanel", ui), tuto = Panel("TutorialClearPanel", ui), editor = Panel("LevelEditorClearPanel", ui);
            Inspector.Button("VictoryMenu", victory.transform, s, "MainMenuButton", null);
            Inspector.Button("VictoryRetry", victory.transform, s, "RetryButton", null);
            Inspector.Button("DefeatMenu", defeat.transform, s, "MainMenuButton", null);
            Inspector.Button("DefeatRetry", defeat.transform, s, "RetryButton", null);
            Inspector.Button("TutorialMenu", tuto.transform, s, "MainMenuButton", null);
            Inspector.Button("EditorReturn", editor.transform, s, "LevelEditorButton", null);
            Inspector.Button("EditorRetry", editor.transform, s, "RetryButton", null);
            var stars = new Image[3];
            for (int i = 0; i < 3; i++)
            {
                // The stars are VictoryStar1 to VictoryStar3. Each gets its own particle system
                // and an "enter" event at 0.3 that calls ParticleBurst.
                stars[i] = Inspector.Add<Image>("VictoryStar" + (i + 1), victory.transform);
                stars[i].gameObject.AddComponent<StarAnimEvents>().Set("partySystem", stars[i].gameObject.AddComponent<ParticleSystem>());
                stars[i].gameObject.AddComponent<Animator>().AddClipEvent("enter", 0.3f, "ParticleBurst");
            }
            // Each name is both the child's name and the key passed to ScoreManager.
            foreach (string t in new[] { "victoryTitleAuthor", "victorySongArtist", "victoryBest", "victoryDifficulty", "victoryScore", "victoryStats_Kills",
                "victoryStats_Misses", "victoryStats_Streak", "victoryStats_Combo" })
                s.Set(t, Txt(t, victory.transform));
            s.Set("defeatTitleAuthor", Txt("defeatTitleAuthor", defeat.transform)).Set("defeatSongArtist", Txt("defeatSongArtist", defeat.transform))
                .Set("tutoClearTitle", Txt("tutoClearTitle", tuto.transform)).Set("tutoControlTitle", "Controls tutorial cleared").Set("tutoEnemiesTitle", "Enemies tutorial cleared");
            s.Set("metronome", metronome).Set("sfx", sfx).Set("enemiesSpawner", spawner).Set("gameManager", gm).Set("pauseManager", pause).Set("musicSource", music)
                .Set("victoryPanel", victory).Set("victoryMode_Cleared", Panel("Cleared", victory.transform)).Set("victoryMode_Failed", Panel("Failed", victory.transform))
                .Set("victoryStars", stars).Set("defeatPanel", defeat).Set("tutoClearPanel", tuto).Set("levelEditorClearPanel", editor);

            GameObject counter = Panel("ScoreAndCombo", ui);
            Transform c = counter.transform;
            var reach = new Image[3][];
            // Each reach entry is a one-image array, so reach[0] holds the single Reach1Stars
            // image.
            for (int i = 0; i < 3; i++) reach[i] = new[] { Inspector.Add<Image>("Reach" + (i + 1) + "Stars", c) };
            s.Set("scoreCountingAndComboPanel", counter).Set("scoreStarsLit", Color.yellow).Set("scoreStarsUnlit", Color.gray)
                .Set("delayedCompletion", Inspector.Add<Image>("DelayedCompletion", c)).Set("currentCompletion", Inspector.Add<Image>("CurrentCompletion", c))
                .Set("completionTop", Rect("CompletionTop", c)).Set("completionBot", Rect("CompletionBot", c))
                .Set("stars3", Rect("Stars3", c)).Set("stars2", Rect("Stars2", c)).Set("stars1", Rect("Stars1", c))
                .Set("scoreCountText", Txt("ScoreCount", c)).Set("comboText", Txt("Combo", c)).Set("comboTextAnim", AnimationCurve.Linear(0f, 1.5f, 1f, 1f))
                .Set("comboParticles", Inspector.Add<ParticleSystem>("ComboParticles", c)).Set("comboParticlesRenderer", Inspector.Add<ParticleSystemRenderer>("ComboParticlesRenderer", c))
                .Set("easyParticles", Mat("Easy", Color.green)).Set("mediumParticles", Mat("Medium", Color.yellow)).Set("hardParticles", Mat("Hard", Color.red))
                .Set("reachPerfect", Txt("ReachPerfect", c)).Set("reach1Stars", reach[0]).Set("reach2Stars", reach[1]).Set("reach3Stars", reach[2])
                .Set("scoreFillDuration", 0.5f).Set("maxCombo", 25f).Set("comboTextAnimDuration", 0.3f);

            GameObject popup = Inspector.Prefab("ScorePopup");
            popup.AddComponent<RectTransform>();
            Txt("Text", popup.transform);
            s.Set("scorePrefab", popup).Set("playerCamera", camera).Set("HUDCamera", hudCamera).Set("HUDCanvas", hud).Set("travelDuration", 1f).Set("travelSpeed", 2f)
                .Set("verticalForce", AnimationCurve.Linear(0f, 1f, 1f, 0f));
            Transform p = Panel("LevelProgression", ui).transform;
            s.Set("progressionTopSongLength", Txt("SongLength", p)).Set("progressionTop", Rect("Top", p)).Set("progressionBot", Rect("Bot", p))
                .Set("progressioArrowPanel", Rect("Arrow", p)).Set("progressioBar", Inspector.Add<Image>("Bar", p));
        }

        static void BuildHud(HUDManager h, Camera hudCamera)
        {
            Transform t = h.transform;
            h.Set("HUDCamera", hudCamera).Set("ass", h.gameObject.AddComponent<AudioSource>()).Set("damageEffect", Inspector.Add<CanvasGroup>("DamageEffect", t))
                .Set("effectCurve", AnimationCurve.Linear(0f, 1f, 0.5f, 0f)).Set("frameImage", Inspector.Add<Image>("Frame", t));
            foreach (string r in new[] { "rightHolo", "leftHolo", "topRightHolo", "topLeftHolo", "DamageImg1", "DamageImg2" }) h.Set(r, Rect(r, t));
            foreach (string n in new[] { "special", "shield" })
                h.Set(n + "Name", Txt(n + "Name", t)).Set(n + "Status", Txt(n + "Status", t)).Set(n + "Number", Txt(n + "Number", t))
                    .Set(n + "Anim", Inspector.Add<Animator>(n + "Indicator", t));
            // Only the plain frames are read (by aspect ratio); the Rocket_ and UFO_ sets stay empty.
            foreach (string ar in new[] { "21_9", "16_10", "16_9", "5_4", "4_3" })
                h.Set("AR" + ar, new HUDConfiguration { frameSprite = Boot.Sprite("Frame" + ar) });
            foreach (string f in new[] { "hudFill1", "hudFill2", "hudBlink1", "hudBlink2" }) h.Set(f, Inspector.Add<Image>(f, t));
            var markers = new GameObject[9];
            var particles = new ParticleSystem[9];
            for (int i = 0; i < 9; i++)
            {
                markers[i] = Panel("MissedMarker" + (i + 1), t);
                // There are nine missed-enemy markers, one per lane, each starting hidden next to
                // its own particle system.
                markers[i].SetActive(false);
                particles[i] = Inspector.Add<ParticleSystem>("MissedParticles" + (i + 1), t);
            }
            h.Set("missedEnemySound", Boot.Clip("missedEnemy", 0.2f)).Set("missedEnemyMarkerOnDuration", 0.15f).Set("missedEnemyMarkerOffDuration", 0.1f)
                .Set("enemiesMissedMarkers", markers).Set("enemiesMissedParticles", particles);
        }

        static void BuildPause(PauseMenuManager p, GameManager gm, EnemiesSpawner spawner, IntroStuff intro, MetronomePro_Player player, CaptionSystem captions, AudioSource music)
        {
            GameObject main = Panel("PauseMainPanel", p.transform);
            Transform m = main.transform;
            p.Set("gameManager", gm).Set("enemiesSpawner", spawner).Set("introStuff", intro).Set("metronome_Player", player).Set("captionSystem", captions)
                .Set("metronomeProPrefabAss", music).Set("mainPanel", main).Set("resumeButton", Inspector.Button("Resume", m, p, "ButtonResume", null))
                .Set("settingsButton", Inspector.Button("Settings", m, p, "ButtonSettings", null)).Set("menuButton", Inspector.Button("Menu", m, p, "ButtonGoMenu", null))
                .Set("exitButton", Inspector.Button("Exit", m, p, "ButtonExitApp", null)).Set("restartButton", Inspector.Button("Restart", m, p, "ButtonRestartLevel", null));
            GameObject spacer = Panel("ReturnToLevelEditorSpacer", m), editor = Panel("ReturnToLevelEditorPanel", m);
            Inspector.Button("ReturnToLevelEditor", editor.transform, p, "ButtonReturnToLevelEditor", null);
            p.Set("returnToLevelEditorSpacer", spacer).Set("returnToLevelEditorPanel", editor);
            foreach (string n in new[] { "menu", "exit", "restart" })
            {
                // For n = "restart", this builds RestartPanel with a confirm button calling
                // ButtonConfirmRestart, plus the keys restartSelect, restartPanel and
                // restartCancelButton.
                string name = Upper(n);
                GameObject panel = Panel(name + "Panel", m);
                Inspector.Button(name + "Confirm", panel.transform, p, "ButtonConfirm" + name, null);
                p.Set(n + "Select", Panel(name + "Select", m)).Set(n + "Panel", panel).Set(n + "CancelButton", Inspector.Button(name + "Cancel", panel.transform, p, "ButtonCancel" + name, null));
            }
            GameObject settings = Panel("SettingsPanel", m);
            settings.AddComponent<Animator>();
            p.Set("settingsSelect", Panel("SettingsSelect", m)).Set("settingsPanel", settings);
            foreach (string n in new[] { "masterVolume", "musicVolume", "effectsVolume" })
            {
                var slider = Inspector.Add<Slider>(n + "Slider", settings.transform);
                // The listener name is built from the field name, so "masterVolume" calls
                // MasterVolumeSlider.
                slider.onValueChanged.AddPersistentListener(p, Upper(n) + "Slider");
                p.Set(n + "Slider", slider);
            }
            foreach (string n in new[] { "shipFireSound", "fullscreen", "depthPerception" })
            {
                var toggle = Inspector.Add<Toggle>(n, settings.transform);
                // Each toggle starts on before its listener is added. For example, "fullscreen"
                // calls FullscreenOnValueChanged.
                toggle.isOn = true;
                toggle.onValueChanged.AddPersistentListener(p, Upper(n) + "OnValueChanged");
                // Only shipFireSound keeps its own name as the key. The other two get a "Toggle"
                // suffix.
                p.Set(n == "fullscreen" ? "fullscreenToggle" : n == "depthPerception" ? "depthPerceptionToggle" : n, toggle);
            }
        }

        static void BuildCaptions(CaptionSystem c, PauseMenuManager pause, ScoreManager score, PlayerController pc)
        {
            GameObject main = Panel("CaptionPanel", c.transform);
            Transform m = main.transform;
            // The tutorials' captions: a title, the tick that opens it and the key of its text in the language files.
            c.Set("tutorial_control", new List<CaptionSystem.Caption> {
                    new CaptionSystem.Caption { title = "Movement", tick = 2, text = "caption_control_move" },
                    new CaptionSystem.Caption { title = "Shooting", tick = 12, text = "caption_control_shoot" } })
                .Set("tutorial_enemies", new List<CaptionSystem.Caption> {
                    new CaptionSystem.Caption { title = "Enemies", tick = 2, text = "caption_enemies_intro" },
                    new CaptionSystem.Caption { title = "Special attack", tick = 12, text = "caption_enemies_special" } })
                .Set("tutoEnemiesTickActivateSpecialAttack", 12).Set("characterPrintDelay", 0.01f).Set("lineJumpPrintDelay", 0.1f).Set("modifiedWordPrintDelay", 0.05f)
                .Set("pauseManager", pause).Set("scoreManager", score).Set("playerController", pc).Set("ass", c.gameObject.AddComponent<AudioSource>()).Set("mainPanel", main)
                .Set("background", main.AddComponent<CanvasGroup>()).Set("imageAndTextPanel", Inspector.Add<CanvasGroup>("ImageAndText", m))
                .Set("captionTitle", Txt("Title", m)).Set("captionImage", Inspector.Add<Image>("Image", m)).Set("captionText", Txt("Text", m))
                .Set("continuePanel", Inspector.Add<CanvasGroup>("Continue", m)).Set("continueText", Txt("ContinueText", m));
        }
    }
}
