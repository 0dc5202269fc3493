// The host's start: points the player's folders at the data folder, creates the objects that live
// across scenes (as the first scene holds them in the game) and registers the scene builders.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// Boot has the host's entry point and three asset helpers. Start points the player at the data
    /// folder, registers three scene builders and hands CreatePersistentObjects to Engine.Build.
    /// Text, Sprite and Clip are also used by the GameScene builder.
    /// </summary>
    public static class Boot
    {
        /// <summary>Language files in the order LocalizationManager indexes them.</summary>
        public static readonly string[] Languages = { "English", "Spanish" };

        /// <summary>
        /// AppContext.BaseDirectory is the folder of the running application. Text resolves paths
        /// such as "Lang/English.json" against it, not against the data folder given to Start.
        /// </summary>
        public static string ContentFolder { get { return AppContext.BaseDirectory; } }

        public static void Start(string dataFolder)
        {
            // The data folder is set before the scenes are registered and before Engine.Build is
            // called with the persistent-object callback.
            Application.SetDataFolder(dataFolder);
            SceneManager.Register("MainMenu", MainMenuScene.Build);
            SceneManager.Register("GameScene", GameScene.Build);
            SceneManager.Register("LevelEditor", LevelEditorScene.Build);
            // The callback is only passed on here, not invoked. All three scene names are
            // registered before this call.
            Engine.Build(CreatePersistentObjects);
        }

        public static TextAsset Text(string file)
        {
            // The whole file is read at once, so a missing or unreadable file makes
            // File.ReadAllText throw.
            var asset = new TextAsset(File.ReadAllText(Path.Combine(ContentFolder, file)));
            // The asset takes the bare file name, so "Lang/Spanish.json" becomes "Spanish".
            asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }

        /// <summary>A blank placeholder sprite.</summary>
        public static Sprite Sprite(string name)
        {
            // Every call makes a new 1x1 texture and a sprite covering all of it, with the pivot
            // at the centre. Two calls with the same name give two separate sprites.
            Sprite s = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }

        /// <summary>A silent placeholder clip.</summary>
        public static AudioClip Clip(string name, float seconds)
        {
            // This is a mono, non-streamed clip at 44100 Hz, with samples = seconds * 44100. For
            // example, 0.1 s gives 4410 samples and 30 s gives 1,323,000. Mathf.Max keeps at least
            // one sample when seconds is zero, negative or too small to round up.
            return AudioClip.Create(name, Mathf.Max(1, (int)(seconds * 44100)), 1, 44100, false);
        }

        /// <summary>
        /// This builds, in order, the objects that outlive a scene: managers, localization, menu
        /// sounds, the transition canvas and notifications.
        /// </summary>
        static void CreatePersistentObjects()
        {
            Inspector.Add<Global>("Global", null);
            Inspector.Add<SteamManager>("SteamManager", null);
            Inspector.Add<SteamStats>("SteamStats", null);
            Inspector.Add<InputControl>("InputControl", null);

            var jsonList = new List<TextAsset>();
            // The list follows Languages item by item, so jsonList index 0 is English and index 1
            // is Spanish. Adding a language means adding its file under Lang.
            foreach (string language in Languages) jsonList.Add(Text("Lang/" + language + ".json"));
            Inspector.Add<LocalizationManager>("LocalizationManager", null).Set("jsonList", jsonList);

            var sfx = Inspector.Add<MenuSFX>("MenuSFX", null);
            // The audio source is added to MenuSFX's own object, so the three clips play through
            // it.
            sfx.Set("audioSource", sfx.gameObject.AddComponent<AudioSource>())
                .Set("highlight", Clip("highlight", 0.1f)).Set("toggle", Clip("toggle", 0.1f)).Set("button", Clip("button", 0.1f));

            // The transition canvas: TransitionManager keeps its parent across scenes.
            Transform canvas = Inspector.Node("TransitionCanvas").transform;
            // The Canvas goes on the parent node. TransitionManager, BlackScreen and Visual are
            // created beneath it.
            canvas.gameObject.AddComponent<Canvas>();
            var transition = Inspector.Add<TransitionManager>("TransitionManager", canvas);
            GameObject visual = Inspector.Node("Visual", canvas);
            GameObject squares = Inspector.Node("SquaresPanel", visual.transform);
            squares.AddComponent<Animator>();
            var tips = new List<TransitionManager.Tip>();
            // i runs 1 to 3, giving tips "tip_1" to "tip_3", each with a placeholder sprite of the
            // same name.
            for (int i = 1; i <= 3; i++) tips.Add(new TransitionManager.Tip { tip = "tip_" + i, img = Sprite("tip_" + i) });
            transition.Set("canvasGroup", visual.AddComponent<CanvasGroup>())
                .Set("blackScreen", Inspector.Add<CanvasGroup>("BlackScreen", canvas))
                .Set("visual", visual)
                .Set("tipImage", Inspector.Add<Image>("TipImage", visual.transform))
                .Set("tipText", Inspector.Add<Text>("TipText", visual.transform))
                .Set("squaresPanel", squares)
                .Set("fadeSoundDuration", 0.5f)
                .Set("overtimeDuration", 0.5f);
            // Tips is assigned as a property after the chained Set calls, not passed through Set.
            transition.Tips = tips;

            // Notifications: a panel tinted by colour, with an icon and a text.
            GameObject notification = Inspector.Prefab("Notification");
            // The notification prefab's root gets the Image that is tinted. Its Icon and Text
            // children follow.
            notification.AddComponent<Image>();
            Inspector.Add<Image>("Icon", notification.transform);
            Inspector.Add<Text>("Text", notification.transform);
            var notifications = Inspector.Add<NotificationManager>("NotificationManager", null);
            var sprites = new List<Sprite>();
            // There is one placeholder sprite per NotifSprites name, in the order Enum.GetNames
            // returns them, which is by underlying value.
            foreach (string s in Enum.GetNames(typeof(NotifSprites))) sprites.Add(Sprite(s));
            // The colours array holds four entries: red, green, an orange mix and a purple mix.
            notifications.Set("notificationPrefab", notification)
                .Set("notificationContainer", Inspector.Node("Notifications", notifications.transform).transform)
                .Set("colors", new[] { Color.red, Color.green, new Color(1f, 0.6f, 0.2f), new Color(0.6f, 0.2f, 1f) })
                .Set("sprites", sprites.ToArray());
        }
    }
}
