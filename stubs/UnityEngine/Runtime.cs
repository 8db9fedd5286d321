/*
 * Stand-in for Unity's runtime services that the game's scripts call: Application, Screen, Time,
 * QualitySettings, Debug, Input, IMGUI, coroutine yield instructions, WWW and the script attributes.
 * Plain: it prints what a device would do and keeps the values the host sets.
 */
using System;
using System.IO;

namespace UnityEngine
{
    #region Enums and attributes

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        LandscapeLeft = 3
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal Type m_Type;

        public RequireComponent(Type _Type)
        {
            m_Type = _Type;
        }
    }

    #endregion

    public static class Application
    {
        public static string bundleIdentifier = "com.example.slots";
        public static string productName = "Slots";
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "slots-data");
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate = -1;

        public static void OpenURL(string _Url)
        {
            // Only prints the URL, unlike Unity, which opens it in the device's browser or the app
            // that handles it.
            Engine.Output("[Application] OpenURL " + _Url);
        }

        public static void Quit()
        {
            // Unity ends the application here; this stub only prints and sets a flag that the host
            // reads.
            Engine.Output("[Application] Quit");
            Engine.IsQuit = true;
        }

        public static void LoadLevel(int _Index)
        {
            Engine.RequestScene(Engine.GetSceneName(_Index));
        }

        internal static void Reset()
        {
            targetFrameRate = -1;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed values here, unlike Unity, where they report the actual display.
        /// </summary>
        public static int width = 1280;
        public static int height = 800;
        public static float dpi = 320f;
        public static int sleepTimeout;
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
    }

    public static class Debug
    {
        public static void Log(object _Message) { Engine.Output("[Debug] " + _Message); }
        public static void LogWarning(object _Message) { Engine.Output("[Debug] Warning: " + _Message); }
        public static void LogError(object _Message) { Engine.Output("[Debug] Error: " + _Message); }
    }

    public static class Input
    {
        /// <summary>
        /// True in the frame after the host's key.
        /// </summary>
        public static bool GetKeyUp(KeyCode _Key)
        {
            return Engine.KeyUp == _Key;
        }
    }

    public class GUIStyle
    {
        public int fontSize;

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle _Other)
        {
            fontSize = _Other.fontSize;
        }
    }

    public class GUISkin
    {
        public GUIStyle button = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();

        /// <summary>
        /// True in the frame in which the host tapped a button with this label.
        /// </summary>
        public static bool Button(Rect _Position, string _Text, GUIStyle _Style)
        {
            // Draws nothing and ignores the rectangle and style, unlike Unity, which draws the
            // button and returns true when it is clicked; here the result depends only on the
            // label the host tapped.
            return Engine.TappedLabel == _Text;
        }
    }

    #region Coroutines

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_ResumeTime;
        internal Coroutine m_WaitFor;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float _Seconds)
        {
            m_Seconds = _Seconds;
        }
    }

    /// <summary>
    /// Reads file:// URLs (any query ignored) at once; any other URL ends with an error, since there
    /// is no network here.
    /// </summary>
    public class WWW : IDisposable
    {
        private byte[] m_Bytes;

        public WWW(string _Url)
        {
            Uri Address;
            if (Uri.TryCreate(_Url, UriKind.Absolute, out Address) && Address.IsFile && File.Exists(Address.LocalPath))
            {
                m_Bytes = File.ReadAllBytes(Address.LocalPath);
            }
            else
            {
                error = "Cannot connect to destination host";
            }
        }

        public string error { get; private set; }

        public void LoadImageIntoTexture(Texture2D _Texture)
        {
            if (m_Bytes != null) _Texture.LoadImage(m_Bytes);
        }

        public void Dispose()
        {
        }
    }

    #endregion
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Loads at the end of the frame.
        /// </summary>
        public static void LoadScene(string _Name)
        {
            Engine.RequestScene(_Name);
        }
    }
}
