/*
 * Loads translation catalogs from embedded JSON resources, one per locale, and answers lookups for
 * captions, general text, cliloc strings, skill names, tile names and a raw UI element. Each
 * catalog is parsed once under a lock and cached; if Select was never called, the first lookup
 * loads English. Most lookups return the supplied English or fallback text when a key is absent.
 * SkillGroup and Reagents map text given in any supported language to the current language.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace ClassicUO.Utility.Localization;

public static class ClientLocale
{
    /// <summary>
    /// Caches parsed catalogs by locale and also serves as the lock object for loading.
    /// </summary>
    private static readonly Dictionary<string, Catalog> _catalogs = new();
    /// <summary>
    /// Null until Select or the first lookup; while null, Language reports "en" without loading
    /// anything.
    /// </summary>
    private static Catalog _current;

    public static string Language => _current?.Locale ?? "en";
    public static string Version => Current.Version;

    public static bool IsSupported(string locale) => locale is "en" or "tr" or "ru";

    /// <summary>
    /// Any language without its own case maps to "ENU".
    /// </summary>
    public static string ProtocolLanguage => Language switch
    {
        "tr" => "TRK",
        "ru" => "RUS",
        _ => "ENU",
    };

    private static Catalog Current => _current ??= GetCatalog("en");

    public static void Select(string locale)
    {
        if (!IsSupported(locale))
        {
            throw new ArgumentException("Supported display languages: en, tr, ru.", nameof(locale));
        }

        // If loading throws, the previously selected catalog stays in place.
        _current = GetCatalog(locale);
    }

    private static Catalog GetCatalog(string locale)
    {
        lock (_catalogs)
        {
            if (_catalogs.TryGetValue(locale, out Catalog existing))
            {
                return existing;
            }

            using Stream stream = typeof(ClientLocale).Assembly.GetManifestResourceStream($"ClassicUO.Localization.{locale}.json");
            if (stream == null)
            {
                throw new InvalidDataException("Missing compiled localization catalog: " + locale);
            }

            using JsonDocument document = JsonDocument.Parse(stream);
            // A catalog whose JSON lacks a required property throws here, before it is cached, so
            // the next call tries again.
            Catalog catalog = new(locale, document.RootElement);
            _catalogs.Add(locale, catalog);
            return catalog;
        }
    }

    /// <summary>
    /// Keys are flattened to "group.key" by the Catalog constructor; a miss returns null rather
    /// than a fallback, so callers such as Caption can chain with ??.
    /// </summary>
    public static string Native(string group, string key) => Current.Native.TryGetValue(group + "." + key, out string value) ? value : null;

    public static string Text(string english) => english != null && Current.Web.TryGetValue(english, out string value) ? value : english;
    public static string Caption(string key, string english) => Native("captions", key) ?? Text(english);
    /// <summary>
    /// The number is turned into its decimal string because JSON property names are strings.
    /// </summary>
    public static string Cliloc(int number, string fallback) => Current.Cliloc.TryGetValue(number.ToString(), out string value) ? value : fallback;
    public static void ApplyClilocs(IDictionary<int, string> entries)
    {
        foreach (KeyValuePair<string, string> entry in Current.Cliloc)
        {
            // Existing entries with the same number are overwritten and other entries are left
            // alone; a non-numeric key makes int.Parse throw.
            entries[int.Parse(entry.Key)] = entry.Value;
        }
    }

    public static string Skill(int number, string fallback) => Current.Skills.TryGetValue(number.ToString(), out string value) ? value : fallback;

    /// <summary>
    /// The key is trimmed, lowercased and has whitespace runs collapsed, so "  Stone   Wall" is
    /// looked up as "stone wall".
    /// </summary>
    public static string Tile(string english) => english != null && Current.Tiles.TryGetValue(Regex.Replace(english.Trim().ToLowerInvariant(), @"\s+", " "), out string value) ? value : english;

    public static JsonElement Ui => Current.Ui;

    public static string SkillGroup(string name)
    {
        foreach (string english in new[] { "All Skills", "Combat Ratings", "Actions", "Lore & Knowledge" })
        {
            foreach (string locale in new[] { "en", "tr", "ru" })
            {
                // The name matches if it is the English label or that label's translation in any
                // supported locale, which loads all three catalogs; the label is then returned in
                // the current language.
                if (name == english || GetCatalog(locale).Web.TryGetValue(english, out string translated) && translated == name)
                {
                    return Text(english);
                }
            }
        }
        return name;
    }
    public static string Reagents(string text)
    {
        // Strips spaces and apostrophes and lowercases, so "Spiders' Silk" and "SpidersSilk"
        // compare equal.
        string Normalize(string value) => value?.Replace(" ", "").Replace("'", "").ToLowerInvariant();
        string[] reagents = { "BlackPearl", "Bloodmoss", "Garlic", "Ginseng", "MandrakeRoot", "Nightshade", "SulfurousAsh", "SpidersSilk", "BatWing", "GraveDust", "DaemonBlood", "NoxCrystal", "PigIron" };
        string[] lines = text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            foreach (string reagent in reagents)
            {
                // Each line is compared with the English native name, or the bare identifier if
                // English has none; on the first match it takes the current native name, or stays
                // unchanged if there is none.
                if (Normalize(lines[i]) == Normalize(GetCatalog("en").Native.TryGetValue("general." + reagent, out string english) ? english : reagent))
                {
                    lines[i] = Native("general", reagent) ?? lines[i];
                    break;
                }
            }
        }
        return string.Join("\n", lines);
    }

    public static bool NeedsUnicode(string text)
    {
        if (text == null)
        {
            return false;
        }

        foreach (char ch in text)
        {
            if (ch > 127)
            {
                return true;
            }
        }

        return false;
    }

    private sealed class Catalog
    {
        internal readonly string Locale;
        internal readonly string Version;
        internal readonly Dictionary<string, string> Native = new();
        internal readonly Dictionary<string, string> Web;
        internal readonly Dictionary<string, string> Cliloc;
        internal readonly Dictionary<string, string> Skills;
        internal readonly Dictionary<string, string> Tiles;
        internal readonly JsonElement Ui;

        internal Catalog(string locale, JsonElement root)
        {
            Locale = locale;
            // GetProperty throws KeyNotFoundException when a section is absent.
            Version = root.GetProperty("version").GetString();
            foreach (JsonProperty group in root.GetProperty("native").EnumerateObject())
            {
                foreach (JsonProperty item in group.Value.EnumerateObject())
                {
                    Native[group.Name + "." + item.Name] = item.Value.GetString();
                }
            }
            Web = Read(root.GetProperty("web"));
            Cliloc = Read(root.GetProperty("cliloc"));
            Skills = Read(root.GetProperty("skills"));
            Tiles = Read(root.GetProperty("tileNames"));
            // Cloned because the JsonDocument is disposed once construction finishes.
            Ui = root.GetProperty("clientUi").Clone();
        }

        private static Dictionary<string, string> Read(JsonElement source)
        {
            Dictionary<string, string> values = new();
            foreach (JsonProperty property in source.EnumerateObject())
            {
                // Duplicate property names keep the last value.
                values[property.Name] = property.Value.GetString();
            }
            return values;
        }
    }
}
