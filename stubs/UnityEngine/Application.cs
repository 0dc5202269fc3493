// Stand-in for UnityEngine.Application, Screen, SystemInfo and RenderSettings: the data folders sit under
// the folder the host is given; Quit ends the Engine's loop.
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage { English, Spanish, Unknown }
    public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, OSXPlayer }

    public static class Application
    {
        public static string dataPath { get; private set; }
        public static string persistentDataPath { get; private set; }
        public static string version = "1.0";
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Fixed at LinuxPlayer whatever system runs it, while Unity reports the actual player
        /// platform.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static int targetFrameRate = -1;

        static Application() { SetDataFolder(Path.Combine(Directory.GetCurrentDirectory(), "GameData")); }

        /// <summary>Points the player's folders at a data folder: dataPath is its Game_Data, persistentDataPath its Persistent.</summary>
        public static void SetDataFolder(string folder)
        {
            folder = Path.GetFullPath(folder);
            dataPath = Path.Combine(folder, "Game_Data");
            persistentDataPath = Path.Combine(folder, "Persistent");
            Directory.CreateDirectory(dataPath);
            Directory.CreateDirectory(persistentDataPath);
            PlayerPrefs.Load();
        }

        /// <summary>
        /// Unity closes the player here, but this stub only logs and asks the Engine's loop to end.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); Engine.quitRequested = true; }
        /// <summary>
        /// Only logs the address, while Unity opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public static class Screen
    {
        static Resolution current = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        public static Resolution[] resolutions = {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
        public static bool fullScreen = true;
        public static FullScreenMode fullScreenMode = FullScreenMode.FullScreenWindow;
        public static Resolution currentResolution { get { return current; } }
        public static int width { get { return current.width; } }
        public static int height { get { return current.height; } }
        /// <summary>
        /// Takes effect at once here, while Unity applies the switch when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode mode, int refreshRate)
        {
            current.width = width; current.height = height; current.refreshRate = refreshRate; fullScreenMode = mode;
        }
    }

    public enum GraphicsDeviceType { Null }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
        public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int systemMemorySize { get { return (int)(System.GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static string graphicsDeviceName { get { return "Headless"; } }
        public static GraphicsDeviceType graphicsDeviceType { get { return GraphicsDeviceType.Null; } }
    }

    /// <summary>Immediate-mode GUI: the Engine sends no OnGUI headless, so nothing is drawn.</summary>
    public static class GUI
    {
        public static void Label(Rect position, string text) { }
    }

    public static class RenderSettings
    {
        public static float fogStartDistance;
        public static float fogEndDistance = 300f;
    }
}
