/*
 * Looks up display strings by key in a JSON object loaded from an embedded text resource for the
 * configured language. Every lookup reads ConfigManager.language again, and a name not in
 * allLanguages falls back to English. Each language's resource is parsed on its first lookup and
 * then kept in a per-language cache, so switching back and forth does not parse it again.
 * ChangeLanguage only raises eventLanguageChanged, and later lookups follow the new language on
 * their own because they recheck the configured value each time.
 */
using FastFotoCore.Config;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace FastFotoCore.Localization
{
    public static class LocalizationManager
    {
        /// <summary>
        /// Starts with an empty handler so ChangeLanguage can invoke it when nobody has subscribed.
        /// </summary>
        public static event System.Action eventLanguageChanged = () => { };

        public static readonly string defaultLanguage = "English";
        /// <summary>
        /// Returns a new array on each read, so a caller that changes its contents affects nothing
        /// here. Each entry is also the resource file name ParseJSon looks for, e.g. German.txt.
        /// </summary>
        public static string[] allLanguages
        {
            get
            {
                return new string[]
                {
                        "English",
                        "Japanese",
                        "German",
                        "French",
                        "Spanish",
                        "Italian",
                        "Portuguese",
                        "Dutch",
                        "Danish",
                        "Swedish",
                        "Greek",
                        "Polish",
                        "Finnish",
                        "Czech",
                        "Turkish",
                        "Hungarian",
                        "Romanian",
                        "Russian",
                        "Norwegian",
                        "Arabic",
                        "Ukraine",
                        "Hebrew",
                        "Canadian French"
                };
            }
        }
        /// <summary>
        /// Maps each of the 23 names in allLanguages to a language tag, e.g. Norwegian to nb and
        /// Canadian French to fr-CA. A new dictionary is built on every read.
        /// </summary>
        public static Dictionary<string, string> dictLanguageAbbreviations
        {
            get
            {
                return new Dictionary<string, string>()
                {
                        { "English", "en" },
                        { "Japanese", "ja" },
                        { "German", "de" },
                        { "French", "fr" },
                        { "Spanish", "es" },
                        { "Italian", "it" },
                        { "Portuguese", "pt-PT" },
                        { "Dutch", "nl" },
                        { "Danish", "da" },
                        { "Swedish", "sv" },
                        { "Greek", "el" },
                        { "Polish", "pl" },
                        { "Finnish", "fi" },
                        { "Czech", "cs" },
                        { "Turkish", "tr" },
                        { "Hungarian", "hu" },
                        { "Romanian", "ro" },
                        { "Russian", "ru" },
                        { "Norwegian", "nb" },
                        { "Arabic", "ar" },
                        { "Ukraine", "uk" },
                        { "Hebrew", "he" },
                        { "Canadian French", "fr-CA" }
                };
            }
        }

        /// <summary>
        /// Parsed resources keyed by language name. ParseJSon fills it and jsonObject reads it.
        /// </summary>
        private static Dictionary<string, JObject> _jsonObjects = new Dictionary<string, JObject>();

        public static string GetLocalizedString(string key)
        {
            // Returned unchanged when the key is absent, so callers get the text "missing key"
            // rather than null.
            string result = "missing key";

            if(jsonObject != null)
            {
                if (jsonObject.TryGetValue(key, out JToken x))
                {
                    result = (string)x;
                }
            }

            return result;
        }

        public static bool HasKey(string key)
        {
            return jsonObject.TryGetValue(key, out JToken value);
        }

        private static void ParseJSon()
        {
            Log.Debug(Log.Service.localization, "Parsing Json for language: {0}.", ConfigManager.language);
            Assembly assembly = Assembly.GetExecutingAssembly();
            
            // Same fallback as in jsonObject, so the key written below is the one jsonObject reads
            // back. For example, a configured "Esperanto" parses English.txt and caches it under
            // "English".
            string reqLang = ConfigManager.language;
            if (!allLanguages.Contains(reqLang))
            {
                reqLang = defaultLanguage;
            }

            // For German this yields "<calling assembly name>.Resources.German.txt". The stream
            // itself is taken from the executing assembly.
            string resourceName = $"{ Assembly.GetCallingAssembly().GetName().Name}.Resources.{ reqLang}.txt";

            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                // A missing resource leaves the cache without an entry for this language.
                if (stream != null)
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        //Parse json from string
                        _jsonObjects[reqLang]  = JObject.Parse(reader.ReadToEnd());
                    }
                }
            }
        }

        private static JObject jsonObject
        {
            get
            {
                string reqLang = ConfigManager.language;
                if (!allLanguages.Contains(reqLang))
                {
                    reqLang = defaultLanguage;
                }
                
                // Only the first lookup in a language parses. Later lookups are served from the
                // cache.
                if(!_jsonObjects.ContainsKey(reqLang))
                {
                    ParseJSon();
                }

                return _jsonObjects[reqLang];
            }
        }

        /// <summary>
        /// Does not touch the cache. It only notifies subscribers, whose later lookups read
        /// whatever language ConfigManager then holds.
        /// </summary>
        public static void ChangeLanguage()
        {
            eventLanguageChanged();
        }
    }

    public static class StringExtentions
    {
        /// <summary>
        /// Lets a key be translated inline, e.g. "some_key".ToLocalize(), and it gives the same
        /// "missing key" result for unknown keys.
        /// </summary>
        public static string ToLocalize(this string str)
        {
            return LocalizationManager.GetLocalizedString(str);
        }
    }
}
