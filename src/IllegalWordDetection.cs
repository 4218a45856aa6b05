/*
 * Finds words from a sensitive word list in a text. LoadDefault reads the list from the Resources
 * text asset "IllegalWords" (one word a line). DetectIllegalWords scans the text from the left
 * and, at each position, takes the longest listed word starting there; Filter masks every found
 * word, one mask per character.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class IllegalWordDetection
{
    static HashSet<string> _words = new HashSet<string>();
    static int _maxLength = 0;

    public static void LoadDefault()
    {
        var asset = Resources.Load<TextAsset>("IllegalWords");
        _words.Clear();
        _maxLength = 0;
        foreach (var line in asset.text.Split('\n'))
        {
            var word = line.Trim();
            if (word.Length == 0)
            {
                continue;
            }
            _words.Add(word);
            _maxLength = Mathf.Max(_maxLength, word.Length);
        }
    }

    /// <summary>
    /// Keys are where each word starts in the text and values its length, in the order found; for
    /// example, with "abc" listed, "xxabc" gives {2: 3}.
    /// </summary>
    public static Dictionary<int, int> DetectIllegalWords(string text)
    {
        var found = new Dictionary<int, int>();
        int i = 0;
        while (i < text.Length)
        {
            int length = Mathf.Min(_maxLength, text.Length - i);
            while (length > 0 && !_words.Contains(text.Substring(i, length)))
            {
                length--;
            }
            if (length > 0)
            {
                found.Add(i, length);
                i += length;
            }
            else
            {
                i++;
            }
        }
        return found;
    }

    public static string Filter(string text, string mask)
    {
        var builder = new StringBuilder();
        int copied = 0;
        foreach (var pair in DetectIllegalWords(text))
        {
            builder.Append(text, copied, pair.Key - copied);
            for (int i = 0; i < pair.Value; i++)
            {
                builder.Append(mask);
            }
            copied = pair.Key + pair.Value;
        }
        builder.Append(text, copied, text.Length - copied);
        return builder.ToString();
    }
}
