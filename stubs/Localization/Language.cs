// Stand-in for the localization plugin (global namespace): strings per language from <Resources.Root>/Languages/<CODE>.json,
// a flat JSON object {"key": "text"}; a key without text is returned as it is. The plugin keeps the chosen language:
// here Language.txt in the save folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public enum LanguageCode
{
    EN,
    FI
}

public interface OnLanguageChange
{
    void OnLanguageChange();
}

public static class Language
{
    static LanguageCode? current;
    static Dictionary<string, string> strings;

    // A new game (Engine.Reset) starts again in the kept language, in a new save folder the default one.
    static Language() => Engine.Resetting += () => (current, strings) = (null, null);

    static string Kept => Path.Combine(Application.persistentDataPath, "Language.txt");

    static LanguageCode Current => current ??= File.Exists(Kept) && Enum.TryParse(File.ReadAllText(Kept), out LanguageCode kept) ? kept : LanguageCode.EN;

    public static string Get(string key)
    {
        if (strings == null)
        {
            Load(Current);
        }
        // A null key (a label with no key set) reads as an empty text rather than throwing.
        return key == null ? string.Empty : strings.TryGetValue(key, out string text) ? text : key;
    }

    public static string GetWithParams(string key, params object[] args) => string.Format(Get(key), args);

    public static LanguageCode CurrentLanguage() => Current;

    // Loads the other language, then tells every live component that listens for language changes.
    public static void SwitchLanguage(LanguageCode code)
    {
        Load(code);
        File.WriteAllText(Kept, code.ToString());
        foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            (b as OnLanguageChange)?.OnLanguageChange();
        }
    }

    static void Load(LanguageCode code)
    {
        current = code;
        string path = Path.Combine(Resources.Root, "Languages", code + ".json");
        strings = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
    }
}
