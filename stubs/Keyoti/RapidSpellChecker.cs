// Stand-in for Keyoti RapidSpell Web (Keyoti.RapidSpell, a spell checker control), which cannot be had. Only
// the members the web interface calls; renders plain HTML.

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Keyoti.RapidSpell
{
    /// <summary>
    /// The spell check engine. Its dictionary is the word list file at DictFilePath (one word per line,
    /// "#" lines skipped) plus the user dictionary; a word is correct when either holds it as written or in
    /// lower case, or (with CheckCompoundWords) when it splits into two correct words. Suggestions are the
    /// dictionary words within two edits, nearest first, leaving out the dontSuggest words.
    /// </summary>
    public class RapidSpellChecker
    {
        protected string[] dontSuggest = new string[0];

        private HashSet<string> words;
        private string loadedPath;

        public string DictFilePath { get; set; }
        public bool V2Parser { get; set; }
        public bool CheckCompoundWords { get; set; }
        public LanguageType LanguageParser { get; set; } = LanguageType.English;
        internal UserDictionary UserDictionary { get; set; }
        private const int SuggestionCount = 8;

        private HashSet<string> Words
        {
            get
            {
                if (words == null || loadedPath != DictFilePath)
                {
                    words = new HashSet<string>(StringComparer.Ordinal);
                    loadedPath = DictFilePath;
                    if (!string.IsNullOrEmpty(DictFilePath) && File.Exists(DictFilePath))
                    {
                        foreach (string line in File.ReadAllLines(DictFilePath))
                        {
                            string w = line.Trim();
                            if (w.Length > 0 && !w.StartsWith("#"))
                                words.Add(w);
                        }
                    }
                }
                return words;
            }
        }

        private HashSet<string> UserWords()
        {
            var list = new ArrayList();
            if (UserDictionary != null && UserDictionary.IsValid())
                UserDictionary.ReadAll(list);
            var set = new HashSet<string>(StringComparer.Ordinal);
            foreach (object o in list)
                if (o != null)
                    set.Add(o.ToString());
            return set;
        }

        private bool Known(string word, HashSet<string> userWords)
        {
            if (word.Length == 0 || Regex.IsMatch(word, @"\d"))
                return true;
            string lower = word.ToLowerInvariant();
            if (Words.Contains(word) || Words.Contains(lower) || userWords.Contains(word) || userWords.Contains(lower))
                return true;
            if (CheckCompoundWords)
            {
                for (int i = 2; i <= word.Length - 2; i++)
                    if (Known(word.Substring(0, i), userWords) && Known(word.Substring(i), userWords))
                        return true;
            }
            return false;
        }

        /// <summary>The words of the text that are not in the dictionaries, in order, each once.</summary>
        internal List<string> FindMisspelledWords(string text)
        {
            var user = UserWords();
            var result = new List<string>();
            foreach (Match m in Regex.Matches(text ?? string.Empty, @"[\p{L}\p{M}'\d]+"))
            {
                string word = m.Value.Trim('\'');
                if (!Known(word, user) && !result.Contains(word))
                    result.Add(word);
            }
            return result;
        }

        internal List<string> FindSuggestions(string word)
        {
            var excluded = new HashSet<string>(dontSuggest ?? new string[0]);
            var found = new List<KeyValuePair<int, string>>();
            string lower = word.ToLowerInvariant();
            foreach (string candidate in Words)
            {
                if (excluded.Contains(candidate) || Math.Abs(candidate.Length - word.Length) > 2)
                    continue;
                int d = Distance(lower, candidate.ToLowerInvariant());
                if (d <= 2)
                    found.Add(new KeyValuePair<int, string>(d, candidate));
            }
            found.Sort((a, b) => a.Key != b.Key ? a.Key.CompareTo(b.Key) : string.CompareOrdinal(a.Value, b.Value));
            var result = new List<string>();
            foreach (var f in found)
            {
                if (result.Count >= SuggestionCount)
                    break;
                result.Add(f.Value);
            }
            return result;
        }

        private static int Distance(string a, string b)
        {
            var d = new int[a.Length + 1, b.Length + 1];
            for (int i = 0; i <= a.Length; i++) d[i, 0] = i;
            for (int j = 0; j <= b.Length; j++) d[0, j] = j;
            for (int i = 1; i <= a.Length; i++)
                for (int j = 1; j <= b.Length; j++)
                    d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1));
            return d[a.Length, b.Length];
        }
    }
}
