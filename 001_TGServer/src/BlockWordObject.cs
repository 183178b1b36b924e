/*
 * The words a nickname may not contain.
 */
using UnityEngine;

public class BlockWordObject : ScriptableObject
{
    public string[] dataArray;

    /// <summary>
    /// True when any non-empty listed word appears anywhere in text, ignoring case; for example
    /// "BadGuy" matches "bad". Null or empty text never matches.
    /// </summary>
    public bool Find(string text)
    {
        if (string.IsNullOrEmpty(text))
            return false;

        string lower = text.ToLower();
        foreach (string word in dataArray)
        {
            if (!string.IsNullOrEmpty(word) && lower.Contains(word.ToLower()))
                return true;
        }
        return false;
    }
}
