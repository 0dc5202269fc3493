// Builds the scene "LevelEditor" as its scene file would: objects, components, inspector values and wiring.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class LevelEditorScene
    {
        /// <summary>Enemy letters by type number (PulseLogic): slot 0 is the empty lane.</summary>
        const string EnemyTypes = "-abcdefghi";
        public const int CaveTypes = 2, CaveParticles = 3;

        public static void Build()
        {
            Inspector.Add<EventSystem>("EventSystem", null);
            var editor = Inspector.Add<LevelEditorManager>("LevelEditorManager", null);
            editor.gameObject.AddComponent<AudioSource>();

            // Small helpers for the canvas: panels, labels, buttons wired to the editor, inputs and toggles.
            System.Func<string, Transform, Transform> panel = (name, parent) => Inspector.Node(name, parent).transform;
            System.Func<string, Transform, Text> text = (name, parent) => Inspector.Add<Text>(name, parent);
            System.Func<string, Transform, string, object, Button> button = (name, parent, method, arg) =>
            {
                var b = Inspector.Button(name, parent, editor, method, arg);
                b.gameObject.AddComponent<Image>();
                return b;
            };
            System.Func<string, Transform, string, InputField> input = (name, parent, method) =>
            {
                var f = Inspector.Add<InputField>(name, parent);
                f.onValueChanged.AddPersistentListener(editor, method);
                return f;
            };
            System.Func<Transform, int, string, Toggle[]> toggles = (parent, count, method) =>
            {
                var list = new Toggle[count];
                for (int i = 0; i < count; i++)
                {
                    list[i] = Inspector.Add<Toggle>("Toggle" + i, parent);
                    if (method.Contains("CaveTypes")) list[i].onValueChanged.AddPersistentListener(editor, method, i);
                    else list[i].onValueChanged.AddPersistentListener(editor, method);
                }
                return list;
            };
            System.Func<string, Transform, float, float, float, Slider> slider = (name, parent, min, max, value) =>
            {
                var s = Inspector.Add<Slider>(name, parent);
                s.minValue = min; s.maxValue = max; s.value = value;
                return s;
            };

            // The metronome follows the sync preview's song source and clicks on its own source.
            var metronome = Inspector.Add<MetronomePro>("Metronome", null);
            var player = metronome.gameObject.AddComponent<MetronomePro_Player>();
            player.songAudioSource = metronome.songAudioSource = metronome.gameObject.AddComponent<AudioSource>();
            metronome.metronomeAudioSource = Inspector.Add<AudioSource>("MetronomeClick", metronome.transform);
            metronome.highClip = Boot.Clip("MetronomeHigh", 0.05f);
            metronome.lowClip = Boot.Clip("MetronomeLow", 0.05f);
            metronome.onTick.AddPersistentListener(editor, "MetronomeVisualization");
            editor.Set("metronome", metronome).Set("metronome_Player", player);

            Transform canvas = Inspector.Node("Canvas").transform;
            canvas.gameObject.AddComponent<Canvas>();

            // Top left: the level and song rows (hidden once the timeline is built), sync, test play, quick save, details.
            Transform topLeft = panel("TopLeftPanel", canvas);
            Transform levelRow = panel("LevelRow", topLeft), songRow = panel("SongRow", topLeft);
            Button newLevel = button("NewLevel", levelRow, "ButtonNewLevel", null);
            Button loadLevel = button("LoadLevel", levelRow, "ButtonLoadLevel", null);
            Button loadSong = button("LoadSong", songRow, "ButtonLoadSong", null);
            editor.Set("topLeftPanel", topLeft.gameObject)
                .Set("newLevelButton", newLevel).Set("newLevelButton_selector", Inspector.Node("Selector", newLevel.transform))
                .Set("loadLevelButton", loadLevel).Set("loadLevelButton_selector", Inspector.Node("Selector", loadLevel.transform))
                .Set("loadLevelPathText", text("LevelPath", levelRow))
                .Set("loadSongButton", loadSong).Set("loadSongButton_selector", Inspector.Node("Selector", loadSong.transform))
                .Set("loadSongPathText", text("SongPath", songRow))
                .Set("syncButton", Locked(button("Sync", topLeft, "ButtonSync", null)))
                .Set("tryLevelButton", button("TryLevel", topLeft, "ButtonTryLevel", null))
                .Set("quickSaveButton", button("QuickSave", topLeft, "ButtonQuickSave", null))
                .Set("setDetailsButton", button("SetDetails", topLeft, "ButtonSetDetails", null));

            // Top right: volumes and the help panel.
            Transform corner = panel("CornerPanel", canvas), volumes = panel("VolumesPanel", corner);
            button("Volumes", corner, "ButtonVolumes", null);
            button("Help", corner, "TutorialPanelToggle", null);
            editor.Set("cornerPanel", corner.gameObject).Set("volumesPanel", volumes.gameObject)
                .Set("tutorialPanel", Inspector.Node("TutorialPanel", canvas));
            foreach (string channel in new[] { "master", "music", "effects" })
            {
                Slider s = slider(channel + "Slider", volumes, 0f, 1f, 0f);
                s.onValueChanged.AddPersistentListener(editor, char.ToUpper(channel[0]) + channel.Substring(1) + "VolumeSlider", s);
                editor.Set(channel + "Slider", s);
            }

            // The yes/no confirmation panel.
            Transform check = panel("CheckStuffPanel", canvas);
            editor.Set("checkStuffPanel", check.gameObject)
                .Set("checkStuffAdviceText", text("Advice", check)).Set("checkStuffQuestionText", text("Question", check))
                .Set("checkStuffYesButton", button("Yes", check, "ButtonConfirmationYes", null))
                .Set("checkStuffNoButton", button("No", check, "ButtonConfirmationNo", null));

            // Song details: BPM, delay and offset, the metronome preview and the tap tempo.
            Transform sync = panel("SongDetailsMenu", canvas);
            InputField bpm = input("BPM", sync, "SongDetailsInputOnValueChanged"), delay = input("Delay", sync, "SongDetailsInputOnValueChanged"),
                offset = input("Offset", sync, "SongDetailsInputOnValueChanged");
            foreach (InputField f in new[] { bpm, delay, offset }) f.onEndEdit.AddPersistentListener(editor, "SongDetailsInputOnEndEdit");
            Text metronomeImg = text("MetronomeImg", sync);
            metronomeImg.color = Color.white;
            button("Play", sync, "ButtonSongDetailsPlay", null);
            button("Stop", sync, "ButtonSongDetailsStop", null);
            editor.Set("songDetailsMenu", sync.gameObject).Set("BPMInput", bpm).Set("beatDelayInput", delay).Set("beatOffsetInput", offset)
                .Set("SongDetailsContinue", Locked(button("Continue", sync, "ButtonSongDetailsContinue", null)))
                .Set("metronomeImg", metronomeImg)
                .Set("tapButtonText", Localized(text("Text", button("Tap", sync, "ButtonTapMeter", null).transform), "editor_tap"))
                .Set("skipDelayToggle", Inspector.Add<Toggle>("SkipDelay", sync));

            // The editor: the timeline (slider, play/pause, time, the tick row) and the tick editor (lanes, enemy types).
            Transform timeline = panel("Timeline", canvas), tickEditor = panel("TickEditor", canvas);
            Slider time = slider("Slider", timeline, 0f, 1f, 0f);
            time.onValueChanged.AddPersistentListener(editor, "OnSliderValueChange");
            // The tick row is laid out left to right (screen pixels); the song time sits at its right end.
            var scroll = Inspector.Add<ScrollRect>("TickScroll", timeline);
            scroll.onValueChanged.AddPersistentListener(editor, "OnScrollRectValueChange");
            Transform tickRow = scroll.content = Inspector.Add<RectTransform>("TickContainer", scroll.transform);
            // The timeline's event triggers: any manual scrub pauses playback.
            Inspector.Trigger(time.gameObject, EventTriggerType.PointerDown, editor, "SliderPointerDown");
            Inspector.Trigger(scroll.gameObject, EventTriggerType.BeginDrag, editor, "BeginDrag");
            Inspector.Trigger(scroll.gameObject, EventTriggerType.Scroll, editor, "Scroll");
            tickRow.gameObject.AddComponent<HorizontalLayoutGroup>();
            Text songTime = text("SongTime", timeline);
            songTime.transform.position = new Vector3(900f, 0f, 0f);
            var sprites = new Sprite[EnemyTypes.Length];
            var selectors = new GameObject[EnemyTypes.Length];
            var enemies = new Transform[EnemyTypes.Length];
            for (int i = 0; i < EnemyTypes.Length; i++)
            {
                sprites[i] = Boot.Sprite(i == 0 ? "EnemyNone" : "Enemy_" + EnemyTypes[i]);
                Button type = button("EnemyType" + i, tickEditor, "ButtonEnemyType", i);
                selectors[i] = Inspector.Node("Selector", type.transform);
                selectors[i].SetActive(i == 0);
                type.onClick.AddPersistentListener(editor, "ButtonEnemyType_Selector", selectors[i]);
                if (i > 0) enemies[i] = Inspector.Prefab("Enemy_" + EnemyTypes[i]).transform;
            }
            var lanes = new Image[9];
            for (int i = 0; i < 9; i++)
            {
                lanes[i] = button("Lane" + (i + 1), tickEditor, "ButtonEditorEnemyPosition", i + 1).GetComponent<Image>();
                lanes[i].sprite = sprites[0];
            }
            editor.Set("playButton", button("Play", timeline, "ButtonPlay", null).gameObject)
                .Set("pauseButton", button("Pause", timeline, "ButtonPause", null).gameObject)
                .Set("slider", time).Set("songTimeText", songTime).Set("tickContainer", tickRow)
                .Set("editorTickNumberText", text("TickNumber", tickEditor))
                .Set("editorTickImages", lanes).Set("enemyTypeImages", sprites).Set("enemyTypeSelectors", selectors)
                .Set("enemyTypePrefabs", enemies)
                .Set("tickUIColors", new[] { new Color(1f, 1f, 1f, 0.3f), new Color(0f, 0.75f, 1f, 0.6f), new Color(1f, 0.55f, 0f, 1f) })
                .Set("allEditorUI", new[] { timeline.gameObject, tickEditor.gameObject })
                .Set("trackerShipsScale", 0.5f).Set("tackerInertia", 4f)
                .Set("trackerTopTickUIPadding", 8).Set("trackerBottomTickUIPadding", 8);

            // The 3D tracker: one marker per tick with its nine lane positions.
            editor.Set("tickPhysicSpawner", Inspector.Node("TickPhysicSpawner").transform);
            var physic = Inspector.Prefab("TickPhysic").AddComponent<TickPhysicPrefab>();
            physic.tickNumberText = text("Number", physic.transform);
            physic.visual = panel("Visual", physic.transform);
            physic.positions = new Transform[9];
            for (int i = 0; i < 9; i++)
            {
                physic.positions[i] = panel("Lane" + (i + 1), physic.transform);
                physic.positions[i].localPosition = new Vector3(0f, (1 - i / 3) * 3f, (i % 3 - 1) * 3f);
            }
            editor.Set("tickPhysicPrefab", physic.transform);

            // The tick row's buttons (every fourth one light) and the filler before and after them.
            foreach (string name in new[] { "tickUIPrefab", "tickUIPrefabLight" })
            {
                var tick = Wide(Inspector.Prefab(name)).AddComponent<TickButtonPrefab>();
                tick.gameObject.AddComponent<Button>();
                tick.tickBackground = tick.gameObject.AddComponent<Image>();
                tick.tickNumberText = text("Number", tick.transform);
                tick.images = new Image[9];
                for (int i = 0; i < 9; i++)
                {
                    tick.images[i] = Inspector.Add<Image>("Lane" + (i + 1), tick.transform);
                    tick.images[i].sprite = sprites[0];
                }
                editor.Set(name, tick.transform);
            }
            editor.Set("tickUIDelayPrefab", Wide(Inspector.Prefab("TickUIDelay")).AddComponent<Image>().transform);

            // Level details.
            Transform details = panel("LevelDetailsMenu", canvas);
            Transform typesMenu = panel("CaveTypesMenu", details), particlesMenu = panel("CaveParticlesMenu", details);
            var difficulty = Inspector.Add<Dropdown>("Difficulty", details);
            difficulty.AddOptions(new List<string> { "Easy", "Medium", "Hard" });
            difficulty.captionText = text("Caption", difficulty.transform);
            difficulty.gameObject.AddComponent<LocalizedDropdown>().keys = new[] { "difficulty_easy", "difficulty_medium", "difficulty_hard" };
            difficulty.onValueChanged.AddPersistentListener(editor, "LevelDetailsInputOnValueChanged");
            Slider caveSpeed = slider("CaveSpeed", details, 25f, 50f, 30f);
            caveSpeed.wholeNumbers = true;
            caveSpeed.onValueChanged.AddPersistentListener(editor, "LevelDetailsInputOnValueChanged");
            editor.Set("levelDetailsMenu", details.gameObject)
                .Set("levelDetailTitleInput", input("Title", details, "LevelDetailsInputOnValueChanged"))
                .Set("levelDetailAuthorInput", input("Author", details, "LevelDetailsInputOnValueChanged"))
                .Set("levelDetailSongFileName", text("SongFile", details))
                .Set("levelDetailSongNameInput", input("SongName", details, "LevelDetailsInputOnValueChanged"))
                .Set("levelDetailArtistInput", input("Artist", details, "LevelDetailsInputOnValueChanged"))
                .Set("levelDetailDuration", text("Duration", details)).Set("levelDetailBPMInput", text("BPM", details))
                .Set("levelDetailDelayInput", text("Delay", details)).Set("levelDetailOffsetInput", text("Offset", details))
                .Set("levelDetailDifficultyInput", difficulty).Set("levelDetailCaveSpeedSlider", caveSpeed)
                .Set("levelDetailCaveSpeedDescription", text("CaveSpeedDescription", details))
                .Set("levelDetailCaveSpeedNumber", text("CaveSpeedNumber", details))
                .Set("levelDetailCaveTypesButtonText", text("Text", button("CaveTypes", details, "ButtonLevelDetailCaveTypes", null).transform))
                .Set("levelDetailCaveParticlesButtonText", text("Text", button("CaveParticles", details, "ButtonLevelDetailCaveParticles", null).transform))
                .Set("levelDetailBack", button("Back", details, "ButtonLevelDetailBack", null))
                .Set("levelDetailSave", button("Save", details, "ButtonLevelDetailSave", null))
                .Set("levelDetailCaveTypesMenu", typesMenu.gameObject).Set("levelDetailCaveParticlesMenu", particlesMenu.gameObject)
                .Set("levelDetailSubPanelsCloserButton", button("Closer", details, "ButtonCloseCaveTypesAndParticles", null).gameObject)
                .Set("levelDetailCaveTypes", toggles(typesMenu, CaveTypes, "LevelDetailsInputCaveTypesOnValueChanged"))
                .Set("levelDetailCaveParticles", toggles(particlesMenu, CaveParticles, "LevelDetailsInputOnValueChanged"));

            // The open-file panel and its row: a button showing the file's name in an input field.
            Transform open = panel("OpenFilePanel", canvas);
            button("Exit", open, "ButtonExitOpenFilePanel", null);
            GameObject openRow = Inspector.Prefab("OpenFileButton");
            openRow.AddComponent<Button>();
            Inspector.Add<InputField>("Name", openRow.transform);
            editor.Set("openFilePanel", open.gameObject).Set("openFileDescription", text("Description", open))
                .Set("OpenFileButtonContainer", panel("Content", open)).Set("openFileButtonPrefab", openRow);

            // The save panel, its file rows (save over, delete) and the outcome lines.
            Transform save = panel("SaveFilePanel", canvas);
            var saveRow = Inspector.Prefab("SaveFileButton").AddComponent<SaveFileButton>();
            saveRow.levelName = text("Name", saveRow.transform);
            saveRow.saveButton = Inspector.Add<Button>("Save", saveRow.transform);
            saveRow.removeButton = Inspector.Add<Button>("Remove", saveRow.transform);
            GameObject outcome = Inspector.Prefab("SaveOutcome");
            text("Text", outcome.transform);
            Transform outcomes = Inspector.Add<RectTransform>("Outcomes", save);
            button("Back", save, "SaveAsBackButton", null);
            button("NewLevel", save, "SaveAsNewLevelButton", null);
            button("Exit", save, "SaveAsExitButton", null);
            editor.Set("saveFilePanel", save.gameObject).Set("saveAsInput", Inspector.Add<InputField>("FileName", save))
                .Set("saveAsButton", button("SaveAs", save, "SaveAsButton", null))
                .Set("saveAsButtonContainer", panel("Content", save)).Set("saveFileButtonPrefab", saveRow.gameObject)
                .Set("saveOutcomeContainer", outcomes).Set("saveOutcomePrefab", outcome);
        }

        /// <summary>An element of the tick row: 60 pixels wide.</summary>
        static GameObject Wide(GameObject go)
        {
            go.AddComponent<RectTransform>().sizeDelta = new Vector2(60f, 100f);
            return go;
        }

        /// <summary>A button that the scene starts not interactable (until a song is loaded or the sync values pass).</summary>
        static Button Locked(Button b)
        {
            b.interactable = false;
            return b;
        }

        /// <summary>A fixed label whose words follow the language.</summary>
        static Text Localized(Text label, string key)
        {
            label.gameObject.AddComponent<LocalizedText>().key = key;
            return label;
        }
    }
}
