/*
 * Tests whether a text contains every keyword from a whitespace-separated list, ignoring case.
 */
namespace Dalrarel.Tools
{
    using System;
    using System.Collections.Generic;

    internal class KeywordsScanner
    {
        private List<String> keywords = new List<String>();

        internal KeywordsScanner(string keywords)
        {
            PrepareKeywords(keywords);
        }

        /// <summary>
        /// Splits on spaces and tabs and drops empty pieces, so "foo  Bar" gives [foo, Bar]. Null
        /// leaves the list empty.
        /// </summary>
        private void PrepareKeywords(string keywords)
        {
            this.keywords.Clear();
            if (keywords != null)
            {
                string[] sa = keywords.Split(" \t".ToCharArray());
                string s;
                foreach (string word in sa)
                {
                    s = word.Trim();
                    if (!string.IsNullOrEmpty(s))
                        this.keywords.Add(s);
                }
            }
        }

        /// <summary>
        /// Runs an ordinal, case-insensitive substring test for every keyword, so "xBARfoo" matches
        /// [foo, Bar]. Empty text never matches, while with no keywords any non-empty text does.
        /// </summary>
        internal bool IsMatch(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            foreach (string key in keywords)
                if (text.IndexOf(key, StringComparison.OrdinalIgnoreCase) < 0)
                    return false;
            return true;
        }
    }
}
