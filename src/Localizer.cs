/*
 * Keeps one persistent instance that, on Awake, reads a CSV table and stores one language column's
 * strings in a dictionary, which the static LocalizedText then serves. The first row's cells hold
 * short language codes and the first column holds keys.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class Localizer : MonoBehaviour {
    [Header("CSV File")]
    public TextAsset langFile;

    static Localizer _instance;
    Dictionary<string,string> langData;

    // Use this for initialization
    void Awake() {
        // A second Localizer destroys its own game object at once, so only the first instance
        // parses the file and survives scene loads.
        if (_instance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(_instance.gameObject);
        ParseLangFile();
    }

    void ParseLangFile() {
        if (langFile == null)
            throw new NullReferenceException("Lang file is null");

        string currentLang = Application.systemLanguage.ToString().ToLower();
        string defaultLang = "russian";

        currentLang = defaultLang;

        int columnIndex = -1;

        string[,] grid = CSVReader.SplitCsvGrid(langFile.text);
        // A column whose code matches the current language is taken and ends the scan. A column
        // matching the default is remembered, but the scan goes on in case the current language
        // appears later.
        for (int j = 1; j < grid.GetUpperBound(0); j++)
        {
            if (ShortToSystemLanguage(grid[j, 0]).ToString().ToLower() == currentLang)
            {
                columnIndex = j;
                break;
            }

            if ( ShortToSystemLanguage(grid[j,0]).ToString().ToLower() == defaultLang )
            {
                columnIndex = j;
            }
        }

        if (columnIndex == -1)
            throw new KeyNotFoundException("Neither lang nor default lang found in csv");

        langData = new Dictionary<string, string>();

        for (int i = 1; i < grid.GetUpperBound(1); i++)
        {
            string key = grid[0, i];
            string val = grid[columnIndex, i];

            // Cells store line breaks as a backslash followed by n, and these become real
            // newlines.
            val = val.Replace("\\n", "\n");
            // A key repeated in a later row overwrites the earlier value.
            langData[key] = val;
        }
    }

    public static string LocalizedText(string key) {
        string val;
        try
        {
            // Needs a Localizer to have run Awake. A missing key is logged and rethrown as a new
            // KeyNotFoundException, which callers such as the LocalizedText component catch.
            val = _instance.langData[key];
        }
        catch (KeyNotFoundException)
        {
            Debug.Log("KEY NOT FOUND " + key);
            throw new KeyNotFoundException();
        }
        return val;
    }

    SystemLanguage ShortToSystemLanguage(string shortLang)
    {
        if ("en" == shortLang.ToLower())
            return SystemLanguage.English;
        if ("ru" == shortLang)
            return SystemLanguage.Russian;
        if ("de" == shortLang)
            return SystemLanguage.German;

        return SystemLanguage.Unknown;
    }
}
