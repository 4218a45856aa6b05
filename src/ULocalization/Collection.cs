/*
 * The strings of one module in one language, read from a csv text: one "key,value" a line. The
 * value is everything after the first comma, so it may hold commas itself; a value wrapped in
 * double quotes loses them and has each doubled quote read as one. Blank lines are skipped.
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

                var value = line.Substring(comma + 1);
                if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
                    value = value.Substring(1, value.Length - 2).Replace("\"\"", "\"");
                _strings[line.Substring(0, comma).Trim()] = value;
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
