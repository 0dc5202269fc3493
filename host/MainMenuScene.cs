// Builds the scene "MainMenu" as its scene file would: objects, components, inspector values and wiring.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class MainMenuScene
    {
        static readonly string[] Tiers = { "easy", "medium", "hard" };
        static readonly string[] Aircraft = { "Ship", "UFO", "Rocket" };
        static readonly Color Lit = new Color(1f, 0.85f, 0.2f), Unlit = new Color(0.3f, 0.3f, 0.3f);

        public static void Build()
        {
            var eventSystem = Inspector.Add<EventSystem>("EventSystem", null);
            GameObject managers = Inspector.Node("MenuManagers");
            var songs = managers.AddComponent<SongsArray>();
            var menu = managers.AddComponent<MainMenuScript>();
            var skins = managers.AddComponent<SkinScript>();
            Transform canvas = Inspector.Add<Canvas>("Canvas", null).transform;

            // Menu music: NowPlaying drives the metronome player; the metronome's ticks pulse the pedestal and the line.
            GameObject music = Inspector.Node("Metronome");
            var source = music.AddComponent<AudioSource>();
            var metronome = music.AddComponent<MetronomePro>();
            var player = music.AddComponent<MetronomePro_Player>();
            var nowPlaying = music.AddComponent<NowPlaying>();
            metronome.songAudioSource = player.songAudioSource = source;
            nowPlaying.Set("metronome_Player", player).Set("metronome", metronome).Set("assMetronome", source).Set("fadeSpeed", 0.05f);
            float[] bpms = { 100f, 120f, 128f };
            for (int i = 0; i < bpms.Length; i++)
                nowPlaying.playeableSongs.Add(new BufferedSong { song = Boot.Clip("menu_song_" + (i + 1), 12f), songBPM = bpms[i] });

            var pedestal = Inspector.Add<PedestalPulsate>("Pedestal", null);
            pedestal.Set("pedestalLight", Mesh(pedestal.gameObject, Color.cyan)).Set("metronomePro", metronome)
                .Set("pointLight", Inspector.Add<Light>("PointLight", pedestal.transform)).Set("pointLight_low", 0.5f).Set("pointLight_high", 3f);
            var bounce = Inspector.Add<BounceLine>("BounceLine", canvas);
            bounce.Set("anim", bounce.gameObject.AddComponent<Animator>()).Set("linea", bounce.gameObject.AddComponent<Image>())
                .Set("color1Substitute", SkinMats.uiMat1).Set("color2Substitute", SkinMats.uiMat2);
            metronome.onTick.AddPersistentListener(pedestal, "Pulsate");
            metronome.onTick.AddPersistentListener(bounce, "Bounce");

            var waves = Inspector.Add<MainMenuSoundWaves>("SoundWaves", null);
            var cubes = new List<Transform>();
            for (int i = 0; i < 8; i++) cubes.Add(Mesh(Inspector.Node("Cube" + i, waves.transform), Color.white).transform);
            waves.Set("nowPlaying", nowPlaying).Set("intensity", 4f).Set("upcay", 0.5f).Set("decay", 0.1f).Set("brilloAltura", 1f)
                .Set("normalizationStrength", 10f).Set("normalizationMultiplier", 1f).Set("antiVibrationSavagePatented2009", 0.001f)
                .Set("brilloColorTransitDuration", 0.5f).Set("brilloColor", Color.white).Set("cubes", cubes);

            // The aircraft on the wheel, each with its skin slots.
            Transform wheel = Inspector.Node("ShipWheel").transform;
            var rotators = new Transform[3];
            var skineables = new Skineable[3];
            for (int i = 0; i < 3; i++)
            {
                GameObject ship = Inspector.Node(Aircraft[i], wheel);
                ship.AddComponent<ShipRotation>().Set("rotSpeed", 10f);
                var slot = new Skineable.RendAndMat { rend = Mesh(ship, Color.gray), mat = SkinMats.main1Mat };
                skineables[i] = ship.AddComponent<Skineable>().Set("Rend_MatList", new List<Skineable.RendAndMat> { slot });
                rotators[i] = ship.transform;
            }

            // Side menu: toggles in holders, with their entry animations.
            Transform side = Inspector.Node("SidePanel", canvas).transform;
            var entry = new List<Animator>();
            Toggle SideToggle(string name, string handler, object arg)
            {
                var t = Inspector.Add<Toggle>(name, Inspector.Node(name + "Holder", side).transform);
                entry.Add(t.gameObject.AddComponent<Animator>());
                Inspector.Wire(t.onValueChanged, menu, handler, arg);
                return t;
            }
            Toggle coLevels = SideToggle("ButtonCoLevels", "ButtonLevels", false), howTo = SideToggle("ButtonHowTo", "ButtonHowTo", null);
            coLevels.transform.parent.gameObject.SetActive(false);
            menu.Set("panelSide", side.gameObject).Set("buttonLevels", SideToggle("ButtonLevels", "ButtonLevels", true)).Set("buttonCoLevels", coLevels)
                .Set("buttonAircraftSelect", SideToggle("ButtonAircraftSelect", "ButtonAircraftSelect", null))
                .Set("buttonEditor", SideToggle("ButtonEditor", "ButtonEditor", null)).Set("buttonSettings", SideToggle("ButtonSettings", "ButtonSettings", null))
                .Set("buttonHowTo", howTo).Set("buttonCredits", SideToggle("ButtonCredits", "ButtonCredits", null))
                .Set("buttonExit", SideToggle("ButtonExit", "ButtonExit", null));

            // Levels: community and official lists, tabs, level details.
            GameObject panelLevels = Panel("PanelLevels", canvas);
            var scrollers = new List<ScrollRect>();
            GameObject List(string name)
            {
                GameObject go = Inspector.Node(name, panelLevels.transform);
                scrollers.Add(go.AddComponent<ScrollRect>());
                return go;
            }
            GameObject community = List("CommunityLevels");
            var official = new GameObject[3];
            for (int d = 0; d < 3; d++)
            {
                official[d] = List("Official_" + Tiers[d]);
                for (int i = 0; i < 3; i++) OfficialButton(official[d].transform, menu, Tiers[d] + "_" + (i + 1), 3 * (3 * d + i), LevelType._official);
            }
            GameObject details = Panel("LevelDetails", canvas);
            var bars = new List<RectTransform>();
            for (int i = 0; i < 5; i++)
            {
                var bar = Inspector.Node("Bar" + i, details.transform).AddComponent<RectTransform>();
                bar.position = new Vector3(i - 2, 0f, 0f);
                bar.sizeDelta = new Vector2(0.5f, 0f);
                bars.Add(bar);
            }
            details.AddComponent<InfoPanelVerticalBarras>().Set("waveSpeed", 0.2f).Set("waveHeight", 100f).Set("waveSmoothness", 0.05f)
                .Set("waveXPosDecay", 5f).Set("waveXLimit", 5f).Set("verticalBarras", bars);
            foreach (string clip in new[] { "Enter", "ChangeInfo" }) details.GetComponent<Animator>().AddClipEvent(clip, 0.1f, "WaveStarter");
            Transform unlocked = Inspector.Node("Unlocked", details.transform).transform, locked = Inspector.Node("Locked", details.transform).transform;
            Inspector.Button("ButtonPlay", unlocked, menu, "ButtonPlayLevel", null);
            Inspector.Add<Text>("DifficultyCaption", unlocked).gameObject.AddComponent<LocalizedText>().key = "difficulty";
            menu.Set("panelLevels", panelLevels).Set("panelLevelsCom", Inspector.Node("PanelLevelsCom", panelLevels.transform))
                .Set("communityButtonsPanel", community).Set("ofiEasyButtonsPanel", official[0]).Set("ofiMediumButtonsPanel", official[1]).Set("ofiHardButtonsPanel", official[2])
                .Set("easyTab", Inspector.Button("EasyTab", panelLevels.transform, menu, "EasySongsButton", null))
                .Set("mediumTab", Inspector.Button("MediumTab", panelLevels.transform, menu, "MediumSongsButton", null))
                .Set("hardTab", Inspector.Button("HardTab", panelLevels.transform, menu, "HardSongsButton", null))
                .Set("tabTitle", Inspector.Add<Text>("TabTitle", panelLevels.transform)).Set("scrollers", scrollers.ToArray())
                .Set("easySelect", Inspector.Node("EasySelect", panelLevels.transform)).Set("mediumSelect", Inspector.Node("MediumSelect", panelLevels.transform))
                .Set("hardSelect", Inspector.Node("HardSelect", panelLevels.transform))
                .Set("levelDetailsPanel", details).Set("levelDetailsUnlockedPanel", unlocked.gameObject)
                .Set("levelDetailsNameAuthorPanel", Inspector.Add<Image>("NameAuthor", unlocked)).Set("levelDetailsNameAuthorLines", Inspector.Add<Image>("Lines", unlocked))
                .Set("levelDetailsLevelName", Inspector.Add<Text>("LevelName", unlocked)).Set("levelDetailsLevelAuthor", Inspector.Add<Text>("LevelAuthor", unlocked))
                .Set("levelDetailsSongName", Inspector.Add<Text>("SongName", unlocked)).Set("levelDetailsSongArtist", Inspector.Add<Text>("SongArtist", unlocked))
                .Set("levelDetailsSongLength", Inspector.Add<Text>("SongLength", unlocked)).Set("levelDetailsBestScore", Inspector.Add<Text>("BestScore", unlocked))
                .Set("levelDetailsStars", Stars(unlocked)).Set("levelDetailsStarsLit", Lit).Set("levelDetailsStarsUnlit", Unlit)
                .Set("levelDetailsLockedPanel", locked.gameObject).Set("levelDetailsLockedStarsNeeded", Inspector.Add<Text>("StarsNeeded", locked));

            // Settings: the toggles start on, as their preferences default to on.
            Transform settings = Panel("PanelSettings", canvas).transform;
            Slider Slide(string name, string handler)
            {
                var s = Inspector.Add<Slider>(name, settings);
                Inspector.Wire(s.onValueChanged, menu, handler, null);
                return s;
            }
            Toggle Check(string name, string handler)
            {
                var t = Inspector.Add<Toggle>(name, settings);
                t.isOn = true;
                Inspector.Wire(t.onValueChanged, menu, handler, null);
                return t;
            }
            var resolution = Inspector.Add<Dropdown>("Resolution", settings);
            resolution.captionText = Inspector.Add<Text>("Caption", resolution.transform);
            Inspector.Wire(resolution.onValueChanged, menu, "ResolutionDropdownOnValueChange", null);
            var language = Inspector.Add<Dropdown>("Language", settings);
            language.captionText = Inspector.Add<Text>("Caption", language.transform);
            language.AddOptions(new List<string> { "English", "Español" });
            Inspector.Wire(language.onValueChanged, menu, "LanguageDropdownOnValueChange", language);
            Inspector.Button("FrameRateApply", settings, menu, "FixFrameRateApplyButton", null);
            Inspector.Button("FrameRateUnlock", settings, menu, "FixFrameRateUnlockButton", null);
            Inspector.Button("ResetSaveFiles", settings, menu, "ResetSaveFilesButton", null);
            menu.Set("panelSettings", settings.gameObject).Set("masterVolumeSlider", Slide("MasterVolume", "MasterVolumeSlider"))
                .Set("musicVolumeSlider", Slide("MusicVolume", "MusicVolumeSlider")).Set("effectsVolumeSlider", Slide("EffectsVolume", "EffectsVolumeSlider"))
                .Set("shipFireSound", Check("ShipFireSound", "ShipFireSoundOnValueChanged")).Set("fullscreenToggle", Check("Fullscreen", "FullscreenOnValueChanged"))
                .Set("depthPerceptionToggle", Check("DepthPerception", "DepthPerceptionOnValueChanged"))
                .Set("resolutionDropdown", resolution).Set("languagesDropdown", language).Set("frameRateInputField", Inspector.Add<InputField>("FrameRate", settings));

            // Aircraft select (hidden until opened): aircraft buttons, the skin scroller, Apply and the lock popup.
            GameObject aircraftSelect = Inspector.Node("PanelAircraftSelect", canvas);
            aircraftSelect.SetActive(false);
            GameObject aircrafts = Panel("Aircrafts", aircraftSelect.transform), skinsPanel = Panel("Skins", aircraftSelect.transform);
            for (int i = 0; i < 3; i++)
                menu.Set("aircraftButton_" + Aircraft[i], Inspector.Button(Aircraft[i], aircrafts.transform, menu, "AircraftSelectionChange", i))
                    .Set("aircraftButton_" + (i == 0 ? "Ship" : i == 1 ? "Ufo" : "Rocket") + "_Select", Inspector.Node(Aircraft[i] + "Select", aircrafts.transform));
            var content = Inspector.Node("Content", skinsPanel.transform).AddComponent<RectTransform>();
            var scroller = skinsPanel.AddComponent<UIScroller>().Set("contentPanel", content)
                .Set("centerSnapper", Inspector.Node("Center", skinsPanel.transform).AddComponent<RectTransform>()).Set("snapSpeed", 10f);
            Button apply = Inspector.Button("ButtonApply", aircraftSelect.transform, menu, "ShipSelectorApply", null);
            Inspector.Add<Text>("Text", apply.transform).color = Color.white;
            GameObject lockedPopup = Inspector.Node("LockedPopup", aircraftSelect.transform);
            lockedPopup.AddComponent<Image>();
            Inspector.Add<Text>("Reason", lockedPopup.transform);
            Inspector.Add<Image>("Lock", lockedPopup.transform);
            lockedPopup.SetActive(false);
            var popTarget = Inspector.Node("PopTarget", canvas).AddComponent<RectTransform>();
            popTarget.position = new Vector3(-8f, 0f, 0f);
            menu.Set("panelAircraftSelect", aircraftSelect).Set("buttonAircraftSelectBack", apply).Set("cameraAnim", Inspector.Add<Animator>("MainCamera", null))
                .Set("panelAircrafts", aircrafts).Set("panelSkins", skinsPanel).Set("lockedPanel", lockedPopup).Set("popTarget", popTarget)
                .Set("skinsLBRB", Inspector.Node("SkinsLBRB", skinsPanel.transform)).Set("shipRotators", rotators)
                .Set("shipWheel", wheel).Set("shipWheelAnimation", AnimationCurve.Linear(0f, 0f, 1f, 1f)).Set("shipWheelSpinTime", 0.5f);
            skins.Set("mainMenuScript", menu).Set("skinButtonPrefab", SkinButton()).Set("lockedTxtCol", Color.gray).Set("uiScroller", scroller)
                .Set("contentHolder", content).Set("ship", skineables[0]).Set("ufo", skineables[1]).Set("rocket", skineables[2])
                .Set("SkinShipList", Skins()).Set("SkinUfoList", Skins()).Set("SkinRocketList", Skins());

            // How-to: the two tutorials, open from the start; opening the panel checks them, as a level tab does its levels.
            GameObject panelHowTo = Panel("PanelHowTo", canvas);
            foreach (LevelType tutorial in new[] { LevelType._tutorial_control, LevelType._tutorial_enemies })
                Inspector.Wire(howTo.onValueChanged, OfficialButton(panelHowTo.transform, menu, tutorial.ToString().Substring(1), 0, tutorial), "DependencyCheck", null);

            // The other panels, corner buttons and the editor's locked panel.
            GameObject editor = Panel("PanelEditor", canvas), exit = Panel("PanelExitConfirm", canvas), discord = Inspector.Node("PanelDiscord", canvas);
            Inspector.Button("Back", editor.transform, menu, "EditorClose", null);
            Inspector.Button("Confirm", exit.transform, menu, "ButtonExit_Confirm", null);
            menu.Set("panelEditor", editor).Set("panelExitConfirm", exit).Set("panelDiscord", discord)
                .Set("buttonExit_Cancel", Inspector.Button("Cancel", exit.transform, menu, "ButtonExit_Cancel", null))
                .Set("panelHowTo", panelHowTo).Set("panelCredits", Panel("PanelCredits", canvas)).Set("panelFakeExit", Panel("PanelFakeExit", canvas))
                .Set("buttonDiscord", Inspector.Button("ButtonDiscord", canvas, menu, "DiscordButton", null).gameObject)
                .Set("controllerHuds", new[] { Inspector.Node("ControllerHud", canvas) })
                .Set("songsArray", songs).Set("skinScript", skins).Set("nowPlaying", nowPlaying)
                .Set("transitionCanvas", TransitionManager.Instance.transform.parent.gameObject);

            // Feedback form, filed through the Trello replacement.
            var feedback = Inspector.Add<FeedbackManager>("Feedback", canvas);
            Transform form = Inspector.Node("FeedbackPanel", feedback.transform).transform;
            feedback.Set("trelloSend", feedback.gameObject.AddComponent<Trello.TrelloSend>()).Set("feedbackPanel", form.gameObject)
                .Set("feedbackSuggestionToggle", FeedbackToggle(form, feedback, "Suggestion")).Set("feedbackBugToggle", FeedbackToggle(form, feedback, "Bug"))
                .Set("feedbackSubject", Inspector.Add<InputField>("Subject", form)).Set("feedbackText", Inspector.Add<InputField>("Text", form));
            Inspector.Button("Send", form, feedback, "FeedbackButtonSendFeedback", null);
            Inspector.Button("Back", form, feedback, "FeedbackButtonBack", null);
            menu.Set("buttonFeedback", Inspector.Button("ButtonFeedback", canvas, feedback, "FeedbackButtonOpenPanel", null).gameObject);

            // Profile card and the loading screen (shown at the game's first start only).
            var profile = Inspector.Add<SteamProfile>("Profile", canvas);
            profile.Set("steamImage", Inspector.Add<Image>("Avatar", profile.transform));
            foreach (string t in new[] { "steamName", "clearedText", "perfectText", "starsText" }) profile.Set(t, Inspector.Add<Text>(t, profile.transform));
            var loading = Inspector.Add<Image>("LoadingPanel", canvas);
            loading.gameObject.SetActive(false);

            songs.Set("eventSystem", eventSystem).Set("nowPlaying", nowPlaying).Set("steamProfile", profile).Set("mainMenuScript", menu)
                .Set("steamSync", managers.AddComponent<SteamSync>()).Set("loadingSongsPanel", loading)
                .Set("loadingSongsImage", Inspector.Add<Image>("LoadingImage", loading.transform)).Set("starLit", Lit).Set("starUnlit", Unlit)
                .Set("songButtonsSizeFitter", community.transform).Set("songButton", SongButton()).Set("EntryAnimButtons", entry.ToArray())
                .Set("difficultyColors", new[] { Color.green, new Color(1f, 0.6f, 0f), Color.red }).Set("disabledColor", Color.gray)
                .Set("easyLvlCount", Inspector.Add<Text>("EasyCount", panelLevels.transform))
                .Set("mediumLvlCount", Inspector.Add<Text>("MediumCount", panelLevels.transform))
                .Set("hardLvlCount", Inspector.Add<Text>("HardCount", panelLevels.transform));
        }

        static GameObject Panel(string name, Transform parent)
        {
            GameObject go = Inspector.Node(name, parent);
            go.AddComponent<Animator>();
            return go;
        }

        static MeshRenderer Mesh(GameObject go, Color color)
        {
            var r = go.AddComponent<MeshRenderer>();
            r.sharedMaterial = new Material { name = go.name, color = color };
            return r;
        }

        static Image[] Stars(Transform parent)
        {
            var stars = new Image[3];
            for (int i = 0; i < 3; i++) stars[i] = Inspector.Add<Image>("Star" + i, parent);
            return stars;
        }

        static Toggle FeedbackToggle(Transform form, FeedbackManager feedback, string type)
        {
            var t = Inspector.Add<Toggle>(type, form);
            Inspector.Wire(t.onValueChanged, feedback, "FeedbackTogglesOnValueChanged", type);
            return t;
        }

        /// <summary>An official level's or a tutorial's button: its level text from src/Levels, its song as a silent clip.</summary>
        static SongButtonOfficial OfficialButton(Transform parent, MainMenuScript menu, string level, int starsToUnlock, LevelType type)
        {
            var sbo = Inspector.Add<SongButtonOfficial>(level, parent);
            Inspector.Wire(sbo.gameObject.AddComponent<Button>().onClick, menu, "ButtonOfficial", sbo);
            sbo.gameObject.AddComponent<CanvasGroup>();
            sbo.gameObject.AddComponent<Animator>();
            sbo.lockedPanel = Inspector.Node("Locked", sbo.transform);
            sbo.unlockedPanel = Inspector.Node("Unlocked", sbo.transform);
            sbo.stars = Stars(sbo.unlockedPanel.transform);
            sbo.starLit = Lit;
            sbo.starUnlit = Unlit;
            sbo.type = type;
            sbo.levelTxt = Boot.Text("Levels/" + level + ".txt");
            sbo.song = Boot.Clip(level, 45f);
            sbo.starsToUnlock = starsToUnlock;
            return sbo;
        }

        /// <summary>The community level button prefab; its first child is the tinted frame.</summary>
        static Transform SongButton()
        {
            GameObject go = Inspector.Prefab("SongButton");
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            go.AddComponent<Animator>();
            var sb = go.AddComponent<SongButtonCommunity>();
            Inspector.Add<Image>("Frame", go.transform);
            sb.levelTitle = Inspector.Add<Text>("Title", go.transform);
            sb.levelAuthor = Inspector.Add<Text>("Author", go.transform);
            sb.songDuration = Inspector.Add<Text>("Duration", go.transform);
            sb.stars = Stars(go.transform);
            return go.transform;
        }

        static GameObject SkinButton()
        {
            GameObject go = Inspector.Prefab("SkinButton");
            var sbp = go.AddComponent<SkinButtonPrefab>();
            sbp.skinButton = go.AddComponent<Button>();
            sbp.skinButtonTile = Inspector.Add<Image>("Tile", go.transform);
            sbp.skinButtonName = Inspector.Add<Text>("Name", go.transform);
            sbp.skinButtonSelected = Inspector.Node("Selected", go.transform);
            sbp.skinButtonLockPanel = Inspector.Node("LockPanel", go.transform);
            sbp.skinButtonLockText = Inspector.Add<Text>("LockText", sbp.skinButtonLockPanel.transform);
            sbp.skinButtonLockPanel.SetActive(false);
            return go;
        }

        /// <summary>One aircraft's skins: every material slot in the skin's colour; requirements in clears, perfects, stars.</summary>
        static List<Skin> Skins()
        {
            var list = new List<Skin>();
            var colors = new[] { Color.white, Color.red, Color.green, Color.yellow };
            int[,] req = { { 0, 0, 0 }, { 3, 0, 0 }, { 0, 2, 0 }, { 0, 0, 40 } };
            for (int i = 0; i < 4; i++)
            {
                var skin = ScriptableObject.CreateInstance<Skin>();
                skin.skinName = (SkinName)i;
                skin.name = skin.skinName.ToString();
                skin.skinImg = Boot.Sprite(skin.name);
                skin.reqCleared = req[i, 0];
                skin.reqPerfect = req[i, 1];
                skin.reqStars = req[i, 2];
                foreach (FieldInfo f in typeof(Skin).GetFields())
                    if (f.FieldType == typeof(Material)) f.SetValue(skin, new Material { name = skin.name + "_" + f.Name, color = colors[i] });
                skin.projectileTrail = new Gradient();
                skin.specialTrail = new Gradient();
                skin.cubesMainMenu = colors[i];
                list.Add(skin);
            }
            return list;
        }
    }
}
