// Stand-in for the Unity engine's services that the game's scripts call: input, time, saved
// settings, resources, the log, sound and the animator. Sounds are reported, not played.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        Mouse0
    }

    public static class Input
    {
        // Set by the host for one frame; the press and the release end with the frame.
        public static bool mouse0Down;
        public static bool mouse0Up;
        public static Vector3 mousePosition;

        public static bool GetKeyDown(KeyCode key)
        {
            return key == KeyCode.Mouse0 && mouse0Down;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return key == KeyCode.Mouse0 && mouse0Up;
        }
    }

    public static class Time
    {
        public const float deltaTime = 1f / 60f;
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
    }

    public static class Application
    {
        public static int targetFrameRate;
    }

    /// <summary>
    /// Saved in PlayerPrefs.txt in the working directory, a key and its value a line.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";
        private static Dictionary<string, string> values;

        private static Dictionary<string, string> Values
        {
            get
            {
                return values ??= File.Exists(FileName)
                    ? File.ReadAllLines(FileName).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1])
                    : new Dictionary<string, string>();
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out string value) && int.TryParse(value, out int number) ? number : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            File.WriteAllLines(FileName, Values.Select(p => p.Key + "\t" + p.Value));
        }

        public static void DeleteAll()
        {
            values = new Dictionary<string, string>();
            File.Delete(FileName);
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        /// <summary>
        /// The text of Resources/path.txt beside the program, or null where there is none.
        /// </summary>
        public static Object Load(string path)
        {
            string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset { text = File.ReadAllText(file) } : null;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            System.Console.WriteLine(message);
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioSource : Component
    {
        public bool mute;

        public void Play()
        {
            Debug.Log("sound: " + gameObject.name);
        }
    }

    public class Animator : Component
    {
        // The controller, set by whoever builds the scene: the current state, and the state that
        // each trigger moves to.
        public string state;
        public Dictionary<string, string> transitions = new Dictionary<string, string>();

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(state);
        }

        public void SetTrigger(string name)
        {
            if (transitions.TryGetValue(name, out string next))
            {
                state = next;
            }
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string state;

        public AnimatorStateInfo(string state)
        {
            this.state = state;
        }

        public bool IsName(string name)
        {
            return name == state;
        }
    }
}
