// The stand-ins' one settings file (stubs/settings.json, copied beside the program; CARDGAME_SETTINGS
// names another): Remote Config's values, the Facebook user and friends, the store's price texts.
using System;
using System.IO;
using System.Text.Json;

namespace StandIns
{
    public static class Settings
    {
        static string FilePath => Environment.GetEnvironmentVariable("CARDGAME_SETTINGS") ?? Path.Combine(AppContext.BaseDirectory, "settings.json");

        /// <summary>Read anew at each call, so an edit takes effect at the next fetch or sign-in.</summary>
        public static JsonElement Section(string name)
        {
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath));
            return doc.RootElement.TryGetProperty(name, out JsonElement e) ? e.Clone() : default;
        }
    }
}
