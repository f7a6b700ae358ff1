// Stand-in for Unity's built-in components and services that the scripts reach: textures, sprites,
// audio, sprite renderers, colliders, UI (Text, Image, RawImage, Button, ScrollRect), events,
// EventSystem, SceneManager, PlayerPrefs (kept in a file), JsonUtility (handed on to LitJson),
// Resources.Load (plain layout files) and WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class Texture : Object { }

    /// <summary>A blank texture of a size: there is no pixel data here.</summary>
    public class Texture2D : Texture
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; name = $"blank {width}x{height}"; }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    /// <summary>There is no sound here: playing and stopping do nothing.</summary>
    public class AudioSource : Behaviour
    {
        public void Play() { }
        public void Stop() { }
    }

    public class SpriteRenderer : Component
    {
        public int sortingOrder;
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { }

    public static class PlayerPrefs
    {
        /// <summary>The file comes from CARDGAME_PREFS, else a file in the user's home, outside the repository.</summary>
        static string FilePath => Environment.GetEnvironmentVariable("CARDGAME_PREFS")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".cardgame-prefs.json");
        static Dictionary<string, JsonElement> values;

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
                return values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        /// <summary>Forgets the cached values, so the file is read again (a new start of the app).</summary>
        public static void Reload() => values = null;
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => LitJson.JsonMapper.ToObject<T>(json);
    }

    /// <summary>
    /// Reads layouts from Resources/NAME.prefab beside the program: one object a line, two spaces of
    /// indent a level, the name first, then its components, "!inactive", and a quoted text for its Text.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>();

        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out GameObject asset)) return asset;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".prefab");
            if (!File.Exists(file)) return null;
            var parents = new List<GameObject>();
            foreach (string raw in File.ReadAllLines(file).Where(l => l.Trim().Length > 0))
            {
                int depth = (raw.Length - raw.TrimStart().Length) / 2;
                string line = raw.Trim();
                int quote = line.IndexOf('"');
                string text = quote >= 0 ? line.Substring(quote + 1).TrimEnd('"') : null;
                string[] words = (quote >= 0 ? line.Substring(0, quote) : line).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var g = new GameObject(words[0]);
                foreach (string word in words.Skip(1))
                {
                    if (word == "!inactive") g.active = false;
                    else g.AddComponent(typeof(Resources).Assembly.GetType("UnityEngine.UI." + word) ?? typeof(Resources).Assembly.GetType("UnityEngine." + word));
                }
                if (text != null) g.GetComponent<UI.Text>().text = text;
                if (depth > 0) g.transform.SetParent(parents[depth - 1].transform, false);
                if (parents.Count > depth) parents.RemoveRange(depth, parents.Count - depth);
                parents.Add(g);
            }
            return loaded[path] = Engine.MakeAsset(parents[0]);
        }
    }

    /// <summary>The game loads only Facebook pictures by URL; the Facebook stand-in answers them. There is no other network here.</summary>
    public class WWW
    {
        public bool isDone = true;
        public string error;
        public Texture2D texture;

        public WWW(string url)
        {
            const string graph = "https://graph.facebook.com";
            texture = url.StartsWith(graph) ? Facebook.Unity.FB.Picture(url.Substring(graph.Length)) : null;
            error = texture == null ? "404 Not Found" : null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>As in Unity, the load happens at the start of the next frame, not in the middle of the caller.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (UnityAction call in listeners.ToList()) call(); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current = new EventSystem();
        /// <summary>The host sets it to the button it clicks, as Unity selects the clicked button.</summary>
        public GameObject currentSelectedGameObject;
        public bool IsPointerOverGameObject() => false;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic
    {
        /// <summary>Art is not here: every image holds a blank placeholder sprite.</summary>
        public Sprite sprite = new Sprite("blank");
        public float fillAmount = 1;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public Image image => GetComponent<Image>();
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class ScrollRect : Behaviour
    {
        public float horizontalNormalizedPosition, verticalNormalizedPosition;
    }
}
