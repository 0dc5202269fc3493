// The start: a console program that does the Unity player's part. Usage:
//   dotnet run --project host -- [dataFolder] [--scene MainMenu|GameScene|LevelEditor] [--level Levels/file.txt] [--frames N] [--texts]
// --texts prints the texts on screen when the run stops (a level's score and result, say).
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string dataFolder = Path.Combine(Directory.GetCurrentDirectory(), "GameData");
            string scene = "MainMenu", level = null;
            bool texts = false;
            int frames = 3000;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--scene") scene = args[++i];
                else if (args[i] == "--level") level = args[++i];
                else if (args[i] == "--frames") frames = int.Parse(args[++i]);
                else if (args[i] == "--texts") texts = true;
                else dataFolder = args[i];
            }

            Boot.Start(dataFolder);
            Debug.Log("Data folder: " + Path.GetFullPath(dataFolder));
            // The menu loads the saved language itself; any other first scene gets it here.
            if (scene != "MainMenu") LocalizationManager.instance.LoadLocalizedText(PlayerPrefs.GetInt("languagePref"));
            if (level != null)
            {
                // Straight into a level, as the menu hands it on: the save read as at the menu's first start, and the aircraft it stored.
                Inspector.Add<SteamSync>("SteamSync", null).CloudSync();
                Level l = LevelLogic.ImportLevel(Path.GetFileName(level), File.ReadAllText(Path.Combine(Path.GetFullPath(dataFolder), level)));
                l.type = LevelType._community;
                l.ship = PlayerPrefs.GetInt("aircraft");
                SongsArray.currentLevel = l;
            }
            SceneManager.LoadScene(scene);
            int ran = Engine.Run(frames);
            if (texts)
                foreach (UnityEngine.UI.Text t in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>())
                    if (t.text.Length > 0) Debug.Log(t.name + ": " + t.text);
            Debug.Log("Stopped after " + ran + " frames (" + Time.unscaledTime.ToString("0.00") + " s) in scene " + SceneManager.GetActiveScene().name);
            return Debug.errorCount == 0 ? 0 : 1;
        }
    }
}
