/*
 * On Start, fills a UI Text on the same object with the Localizer string for key, and logs a
 * warning instead of failing when the key is empty or missing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour {
    public string key;

    // Use this for initialization
    void Awake() {
    }

    /// <summary>
    /// The lookup runs in Start rather than Awake, so the Localizer's Awake, which parses the
    /// table, has already run for objects loaded together.
    /// </summary>
    void Start() {
        if (string.IsNullOrEmpty(key))
        {
            Debug.LogWarning("Lang key is null or empty");
            return;
        }

        try
        {
            string val = Localizer.LocalizedText(key);
            var textField = GetComponent<Text>();
            if (textField != null)
                textField.text = val;
        }
        catch (KeyNotFoundException)
        {
            Debug.LogWarning("Key '" + key + "' not found in translator");
        }
    }
}
