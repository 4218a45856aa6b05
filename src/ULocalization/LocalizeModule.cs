/*
 * Resolves localized strings for one named module by searching an ordered chain of string
 * collections: the main collection first, then each fallback in the order given. Null collections
 * stay in the chain and every lookup skips them. The first non-null collection therefore sets the
 * language and the key set, and later collections only supply keys it lacks. A collection counts
 * as missing a key when its indexer returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ULocalization
{
    public class LocalizeModule
    {
        private String _moduleName = null;
        private List<Collection> _fallbacks = new List<Collection>();
        /// <summary>
        /// Main may be null only if at least one fallback is non-null; otherwise, including when no
        /// fallbacks are passed, construction throws.
        /// </summary>
        internal LocalizeModule(String moduleName, Collection main, params Collection[] fallbacks)
        {
            _moduleName = moduleName;

            if (main == null)
            {
                Debug.LogWarning("Main string colllection is null,use fallback collection instead");
                bool hasValue = false;
                foreach(var item in fallbacks)
                {
                    if(item!=null)
                    {
                        hasValue = true;
                        break;
                    }
                }

                if(!hasValue)
                {
                    throw new Exception("All fallback string collection is null!");
                }
            }
            _fallbacks.Add(main);
            _fallbacks.AddRange(fallbacks);
        }

        public String moduleName
        {
            get
            {
                return _moduleName;
            }
        }

        /// <summary>
        /// With main null and fallbacks (null, X), this returns X's language.
        /// </summary>
        public String firstLanguage
        {
            get
            {
                foreach (var item in _fallbacks)
                {
                    if (item == null)
                        continue;

                    return item.language;
                }

                return null;
            }
        }

        /// <summary>
        /// 获取当前最优模块的所有Key
        /// </summary>
        public String[] GetAllKeys()
        {
            // Only the first non-null collection's keys are returned; keys that exist only in
            // later fallbacks are left out.
            foreach (var item in _fallbacks)
            {
                if (item == null)
                    continue;

                return item.strings.Keys.ToArray();
            }

            throw new Exception("All collection is null");
        }

        public bool TryGet(string key,out string value)
        {
            foreach(var item in _fallbacks)
            {
                if (item == null)
                    continue;
                value = item[key];
                if (value != null)
                {
                    return true;
                }
            }
            // On a miss the out value is empty rather than null, so callers must check the return
            // value to tell a miss from an empty phrase.
            value = String.Empty;
            return false;
        }

        public String Get(String key)
        {
            foreach(var item in _fallbacks)
            {
                if (item == null)
                    continue;

                var tmp = item[key];
                if (tmp != null)
                    return tmp;

                // With debug on, this warns once for each collection that lacks the key before
                // moving on. TryGet stays silent.
                if (Localize.debug)
                    Debug.LogWarningFormat("Can not find key = {0},Try fallback...", key);
            }


            if (Localize.debug)
                Debug.LogWarningFormat("Finally Can not find key = {0},return empty)", key);

            return string.Empty;
        }
    }
}
