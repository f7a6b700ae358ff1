// Stand-in for the Facebook SDK (Facebook.Unity, Facebook.MiniJSON). The signed-in user is the one
// that the stand-ins' settings file names under "facebook_user"; with none, a sign-in is cancelled.
// Graph calls answer /me?fields=name,email, /me/friends and pictures (a blank texture). As the SDK keeps
// its access token on the device, the sign-in is kept in PlayerPrefs, under a key of its own.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public enum HttpMethod { GET, POST, DELETE }
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<in T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }
    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { Texture2D Texture { get; } }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
        public IDictionary<string, object> ResultDictionary => RawResult == null ? null : (IDictionary<string, object>)MiniJSON.Json.Deserialize(RawResult);
        public Texture2D Texture { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }
        static JsonElement user;
        const string TokenKey = "facebook_stand_in_access_token";

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            user = StandIns.Settings.Section("facebook_user");
            IsLoggedIn = PlayerPrefs.GetString(TokenKey) != string.Empty && user.ValueKind == JsonValueKind.Object;
            // Here onInitComplete runs before Init returns, whereas the SDK may finish
            // initializing, and call it, later.
            onInitComplete?.Invoke();
        }
        /// <summary>
        /// This does nothing here, whereas the SDK logs an app activation event.
        /// </summary>
        public static void ActivateApp() { }
        public static void LogOut()
        {
            IsLoggedIn = false;
            PlayerPrefs.SetString(TokenKey, string.Empty);
        }

        /// <summary>
        /// The permissions are ignored here, whereas the SDK asks the person to grant them; the
        /// callback also runs before the method returns.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            user = StandIns.Settings.Section("facebook_user");
            if (user.ValueKind != JsonValueKind.Object)
            {
                callback(new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" });
                return;
            }
            IsLoggedIn = true;
            string id = user.GetProperty("id").GetString();
            PlayerPrefs.SetString(TokenKey, "token-" + id);
            callback(new Result { RawResult = JsonSerializer.Serialize(new { access_token = "token-" + id, user_id = id }) });
        }

        /// <summary>
        /// The HTTP method is ignored here, so a POST or DELETE answers as a GET would, unlike the
        /// Graph API.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            if (!IsLoggedIn)
                callback(new Result { Error = "not signed in" });
            else if (query.StartsWith("/me?fields="))
                callback(new Result { RawResult = JsonSerializer.Serialize(new { id = Field("id"), name = Field("name"), email = Field("email") }) });
            else if (query == "/me/friends")
                callback(new Result { RawResult = JsonSerializer.Serialize(new { data = user.GetProperty("friends") }) });
            else if (Picture(query) is Texture2D texture)
                callback(new Result { Texture = texture, RawResult = "{}" });
            else
                callback(new Result { Error = "unknown query " + query });
        }

        static string Field(string name) => user.TryGetProperty(name, out JsonElement e) ? e.GetString() : null;

        /// <summary>A picture query such as /me/picture?g&amp;width=128 answers a blank texture of that width.</summary>
        public static Texture2D Picture(string query)
        {
            if (!query.Contains("/picture")) return null;
            string width = query.Split('&').FirstOrDefault(p => p.StartsWith("width="))?.Substring(6);
            int size = int.TryParse(width, out int w) ? w : 50;
            return new Texture2D(size, size);
        }
    }

    public static class Utilities
    {
        public static bool TryGetValue<T>(this IDictionary<string, object> dictionary, string key, out T value)
        {
            if (dictionary != null && dictionary.TryGetValue(key, out object found) && found is T typed)
            {
                value = typed;
                return true;
            }
            value = default;
            return false;
        }
    }
}

namespace Facebook.MiniJSON
{
    /// <summary>Hands parsing on to System.Text.Json and answers dictionaries, lists and plain values.</summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            using JsonDocument doc = JsonDocument.Parse(json);
            return Convert(doc.RootElement);
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
