/*
 * Static entry to the loaded string modules. Load reads one module's csv for a language and its
 * fallback languages through the given loader, from "Localization/<module>/<language>.<extension>"
 * (the loader gets that path; a language whose file it cannot find counts as missing). GetValue
 * searches every module in load order; GetValueFromModule asks one module and gives null when
 * that module was never loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ULocalization
{
    public static class Localize
    {
        /// <summary>
        /// Logs a warning for every key a lookup misses.
        /// </summary>
        public static bool debug = false;

        private static Dictionary<String, LocalizeModule> _modules = new Dictionary<String, LocalizeModule>();

        public static void Load(String moduleName, String extension, String language, String[] fallbackLanguages, Func<String, TextAsset> loader)
        {
            var main = LoadCollection(moduleName, extension, language, loader);
            var fallbacks = new Collection[fallbackLanguages.Length];
            for (int i = 0; i < fallbackLanguages.Length; i++)
            {
                fallbacks[i] = LoadCollection(moduleName, extension, fallbackLanguages[i], loader);
            }
            _modules[moduleName] = new LocalizeModule(moduleName, main, fallbacks);
        }

        static Collection LoadCollection(String moduleName, String extension, String language, Func<String, TextAsset> loader)
        {
            var asset = loader("Localization/" + moduleName + "/" + language + "." + extension);
            if (asset == null)
                return null;

            return new Collection(language, asset.text);
        }

        public static bool TryGetValue(String key, out String value, out String moduleName)
        {
            foreach (var module in _modules.Values)
            {
                if (module.TryGet(key, out value))
                {
                    moduleName = module.moduleName;
                    return true;
                }
            }
            value = String.Empty;
            moduleName = null;
            return false;
        }

        /// <summary>
        /// With args the value is used as a composite format string; a missing key gives an empty
        /// string.
        /// </summary>
        public static String GetValue(String key, params object[] args)
        {
            String value;
            String moduleName;
            if (!TryGetValue(key, out value, out moduleName))
            {
                if (debug)
                    Debug.LogWarningFormat("Can not find key = {0} in any module", key);
                return value;
            }

            if (args.Length == 0)
                return value;

            return String.Format(value, args);
        }

        public static String GetValueFromModule(String moduleName, String key)
        {
            LocalizeModule module;
            if (!_modules.TryGetValue(moduleName, out module))
                return null;

            return module.Get(key);
        }
    }
}
