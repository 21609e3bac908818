/*
 * Stand-in for the host game's localization, key input and version: $tokens become the texts
 * registered for the selected language (English as the fallback, with the game's own words that
 * the plug-in shows), and the keys that the host pressed for a frame read as down.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class Localization
{
    private static readonly Regex Token = new Regex("\\$[A-Za-z_][A-Za-z0-9_]*");

    private static readonly Dictionary<string, Dictionary<string, string>> Languages = new Dictionary<string, Dictionary<string, string>>
    {
        ["English"] = new Dictionary<string, string>
        {
            ["menu_close"] = "Close",
            ["item_quality"] = "Quality",
            ["button_mouse0"] = "Left mouse button",
            ["button_mouse1"] = "Right mouse button",
            ["button_mouse2"] = "Middle mouse button",
            ["button_space"] = "Space",
            ["button_return"] = "Enter",
            ["button_lshift"] = "Left Shift",
            ["button_rshift"] = "Right Shift",
            ["button_lalt"] = "Left Alt",
            ["button_ralt"] = "Right Alt",
            ["button_lctrl"] = "Left Ctrl",
            ["button_rctrl"] = "Right Ctrl",
        },
    };

    private string m_language = "English";

    public static Localization instance { get; private set; }

    public static void Initialize()
    {
        instance = new Localization();
    }

    public static void AddWord(string language, string key, string text)
    {
        if (!Languages.TryGetValue(language, out Dictionary<string, string> words))
        {
            words = new Dictionary<string, string>();
            Languages[language] = words;
        }
        words[key] = text;
    }

    public string GetSelectedLanguage() => m_language;

    public void SetLanguage(string language) => m_language = language;

    /// <summary>Replaces each $token, then puts the words into $1, $2 and so on.</summary>
    public string Localize(string text, params string[] words)
    {
        if (text == null) return null;
        string result = Token.Replace(text, match => Translate(match.Value.Substring(1)));
        for (int i = 0; i < words.Length; i++) result = result.Replace("$" + (i + 1), words[i]);
        return result;
    }

    private string Translate(string key)
    {
        if (Languages.TryGetValue(m_language, out Dictionary<string, string> words) && words.TryGetValue(key, out string text)) return text;
        if (Languages["English"].TryGetValue(key, out text)) return text;
        return "[MISSING KEY $" + key + "]";
    }
}

public static class ZInput
{
    private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();

    /// <summary>The keys that read as down during the next frame the host runs.</summary>
    public static void SetKeysDown(IEnumerable<KeyCode> keys)
    {
        Down.Clear();
        if (keys != null) Down.UnionWith(keys);
    }

    public static bool GetKeyDown(KeyCode key, bool alwaysRecord = true) => Down.Contains(key);

    public static string KeyCodeToDisplayName(KeyCode key)
    {
        string name = key.ToString();
        return name.StartsWith("Alpha") ? name.Substring(5) : name;
    }
}

public class Version
{
    public static string GetVersionString(bool includeMercurialHash = false) => "0.220.5";
}
