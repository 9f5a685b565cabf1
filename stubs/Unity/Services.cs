// Stand-in for Unity's device and service APIs (not Unity's code): no ads, no sign-in, no other apps; input and records in Host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's device, input and service classes, passing touches, keys, opened links,
    /// quit requests and analytics event names through Host.
    /// </summary>
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage { English = 10, Japanese = 22, Korean = 23, Thai = 36 }
    public enum TouchPhase { Began, Stationary = 2, Ended }
    public enum KeyCode { Escape = 27 }
    public enum FontStyle { Normal }

    public sealed class SerializeField : Attribute
    {
    }

    public sealed class HideInInspector : Attribute
    {
    }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("exception: " + exception);
    }

    public static class Application
    {
        /// <summary>
        /// Fixed here, while Unity returns the version set in the project's player settings.
        /// </summary>
        public static string version => "1.0.0";
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool runInBackground { get; set; }
        public static string loadedLevelName => SceneManager.GetActiveScene().name;
        public static SystemLanguage systemLanguage => Enum.TryParse(Environment.GetEnvironmentVariable("SOM_LANGUAGE"), true, out SystemLanguage l) ? l : SystemLanguage.English;

        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("SOM_DATA_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".som") : dir;
            }
        }

        /// <summary>
        /// Records the link in Host instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Host.OpenedUrls.Add(url);
        /// <summary>
        /// Only sets a flag, while Unity's Quit ends the player.
        /// </summary>
        public static void Quit() => Host.QuitRequested = true;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Hashes the data path, so the same directory always gives the same id, while Unity reads
        /// an identifier of the device.
        /// </summary>
        public static string deviceUniqueIdentifier => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Path.GetFullPath(Application.persistentDataPath)))).ToLowerInvariant();
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 540 pixels, while Unity reports the current screen width.
        /// </summary>
        public static int width => 540;
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public struct Touch
    {
        public TouchPhase phase;
    }

    public static class Input
    {
        public static int touchCount => Host.touch.HasValue ? 1 : 0;
        public static Touch[] touches => Host.touch.HasValue ? new[] { new Touch { phase = Host.touch.Value } } : new Touch[0];
        public static Vector3 mousePosition => Host.mousePosition;
        public static bool GetKeyDown(KeyCode key) => Host.keys.Contains(key);
    }

    public class Camera : Behaviour
    {
        public static Camera main { get; } = new Camera();
        /// <summary>
        /// Returns the point unchanged, while Unity maps screen pixels into world space through the
        /// camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class Font : Object
    {
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal)
        {
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
    }

    public class Animator : Behaviour
    {
        public void SetInteger(string name, int value)
        {
        }
    }

    // Plays the Android device of a player with no other app installed: every lookup that names a package answers null.
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public T Call<T>(string methodName, params object[] args) => args.Length == 0 ? GetStatic<T>(methodName) : default;
        public T GetStatic<T>(string fieldName) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(fieldName) : default;
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    // Google sign-in is not here: the local user is never authenticated.
    public static class Social
    {
        public static ILocalUser localUser { get; } = new NoUser();

        sealed class NoUser : ILocalUser
        {
            public bool authenticated => false;
            public string id => "";
            public void Authenticate(Action<bool> callback) => callback(false);
        }

        public static void ReportScore(long score, string board, Action<bool> callback) => callback(false);
    }

    // Each key answers its default unless an environment variable of that name is set; Updated is raised once, the frame after a subscription.
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        static UpdatedEventHandler handlers;
        static bool pending;

        public static event UpdatedEventHandler Updated
        {
            add
            {
                handlers += value;
                pending = true;
            }
            remove { handlers -= value; }
        }

        public static string GetString(string key, string defaultValue = "") => Environment.GetEnvironmentVariable(key) ?? defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => int.TryParse(Environment.GetEnvironmentVariable(key), out int v) ? v : defaultValue;

        internal static void Clear()
        {
            handlers = null;
            pending = false;
        }

        internal static void RaisePending()
        {
            if (pending)
            {
                pending = false;
                try
                {
                    handlers?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string id { get; }
        void Authenticate(System.Action<bool> callback);
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        /// <summary>
        /// Only records the event name, ignoring the data, and always returns Ok.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            Host.AnalyticsEvents.Add(customEventName);
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    // No ad network here: nothing is ready (unless a test sets Ready), and a shown ad fails.
    public static class Advertisement
    {
        public static bool Ready;

        public static bool IsReady(string placementId = null) => Ready;
        public static void Show(string placementId = null, ShowOptions showOptions = null) => showOptions?.resultCallback?.Invoke(ShowResult.Failed);
    }
}

// Namespaces the game's files name in a using directive without using anything from them.
namespace UnityEngine.UI
{
    internal static class None
    {
    }
}

namespace UnityEngine.Networking
{
    internal static class None
    {
    }
}
