/*
 * The texts of the current language. Each language is the file <data>/Translations/<lang>.txt,
 * the data folder being the parent of StreamingAssets, with one "key = text" per line; blank lines
 * and lines starting with # are skipped, and the two characters \n in a text stand for a line
 * break. SelectLanguage() takes the code saved in PlayerPrefs "lang_code", or English, and
 * SelectLanguage(code) also saves the code. lang is the code in use, which UILanguageButton
 * compares with its sprite names.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class TranslationsDataBase
{
    public const string DefaultLanguage = "en";

    public static string lang = DefaultLanguage;

    private static Dictionary<string, string> texts;

    public static string GetPath(string language)
    {
        return Path.GetFullPath(PathUtils.GetPath(Path.Combine("..", "Translations", language + ".txt")));
    }

    /// <summary>
    /// A missing key returns the key itself, so untranslated text shows as written.
    /// </summary>
    public static string GetString(string key, bool unescape)
    {
        return GetString(key, key, unescape);
    }

    /// <summary>
    /// With unescape set, each \n of the stored text becomes a line break.
    /// </summary>
    public static string GetString(string key, string def, bool unescape)
    {
        if (texts == null)
        {
            SelectLanguage();
        }

        string text;
        if (key == null || !texts.TryGetValue(key, out text))
        {
            return def;
        }

        return unescape ? text.Replace("\\n", "\n") : text;
    }

    public static void SelectLanguage()
    {
        Load(PlayerPrefs.HasKey("lang_code") ? PlayerPrefs.GetString("lang_code") : DefaultLanguage);
    }

    public static void SelectLanguage(string language)
    {
        Load(language);
        PlayerPrefs.SetString("lang_code", lang);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A language with no file falls back to English.
    /// </summary>
    private static void Load(string language)
    {
        if (!File.Exists(GetPath(language)))
        {
            Debug.Log("TranslationsDataBase: no language " + language);
            language = DefaultLanguage;
        }

        if (texts != null && language == lang)
        {
            return;
        }

        Dictionary<string, string> loaded = new Dictionary<string, string>();
        string path = GetPath(language);
        if (File.Exists(path))
        {
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (eq <= 0 || line.TrimStart().StartsWith("#"))
                {
                    continue;
                }

                loaded[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        }

        texts = loaded;
        lang = language;
    }
}
