using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts by key, read from Resources/Localization/en.txt ("key=text" lines).
/// </summary>
public static class Localer
{
    private static Dictionary<string, string> _texts;

    /// <summary>
    /// The text of the key; a key with no text returns itself.
    /// </summary>
    public static string GetText(string key)
    {
        if (_texts == null)
        {
            _texts = new Dictionary<string, string>();
            TextAsset asset = Resources.Load<TextAsset>("Localization/en");
            foreach (string line in asset.text.Split('\n'))
            {
                int split = line.IndexOf('=');
                if (split > 0)
                {
                    _texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                }
            }
        }
        string text;
        return _texts.TryGetValue(key, out text) ? text : key;
    }
}
