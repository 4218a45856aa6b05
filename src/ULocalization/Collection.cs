/*
 * The strings of one module in one language, read from a csv text: one "key,value" a line. The
 * value is everything after the first comma, so it may hold commas itself. Blank lines are skipped.
 */
using System;
using System.Collections.Generic;

namespace ULocalization
{
    public class Collection
    {
        private String _language;
        private Dictionary<String, String> _strings = new Dictionary<String, String>();

        public Collection(String language, String csv)
        {
            _language = language;
            foreach (var rawLine in csv.Split('\n'))
            {
                var line = rawLine.TrimEnd('\r');
                var comma = line.IndexOf(',');
                if (comma < 0)
                    continue;

                _strings[line.Substring(0, comma).Trim()] = line.Substring(comma + 1);
            }
        }

        public String language
        {
            get { return _language; }
        }

        public Dictionary<String, String> strings
        {
            get { return _strings; }
        }

        /// <summary>
        /// Null when the key is missing, which is how LocalizeModule moves on to the next fallback.
        /// </summary>
        public String this[String key]
        {
            get
            {
                String value;
                return _strings.TryGetValue(key, out value) ? value : null;
            }
        }
    }
}
