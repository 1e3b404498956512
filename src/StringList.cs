/*
 * Loads localized strings into a primary dictionary and an English fallback dictionary, then
 * resolves keys with placeholder substitution. init takes the language from the profile.
 * loadLanguage tries the extra Strings folder, then workshop item folders, then the bundled
 * Resources, and also loads English as the fallback for any other language. get calls init lazily,
 * looks in the primary dictionary and then the fallback, replaces title, key-binding, newline and
 * numbered placeholders, and returns "[key]" when a key is missing. Loading also collects
 * loading-screen hints and plural endings, and reports keys that exist in English but are missing
 * from the chosen language.
 */
using System.Collections.Generic;
using System.IO;

using System.Xml;

using UnityEngine;

namespace Planetbase
{
    public static class StringList
    {
        /// <summary>
        /// Holds the space-separated words of the "plural_endings" string, or an empty array when a
        /// language lacks it.
        /// </summary>
        static string[] PluralEndings = null;
        /// <summary>
        /// get calls init while this is false; clear resets it so the next get reloads everything.
        /// </summary>
        static bool mInited = false;
        static Dictionary<string, string> mStrings;
        /// <summary>
        /// Stays empty when the language is English, because nothing is loaded into it then, so
        /// checkExistingStrings finds nothing missing.
        /// </summary>
        static Dictionary<string, string> mFallbackStrings;
        static List<string> mLoadingHints;

        static Font mFontTitles = null;
        static Font mFontMain = null;

        private static readonly string DefaultStringsResourcesFolder = "Strings";
        /// <summary>
        /// A folder on disk for extra translations. loadFile tries Resources.Load first and reads
        /// from disk only when that returns null.
        /// </summary>
        private static readonly string ExtraStringsFolder = Util.getFilesFolder() + "/Strings";

        public static void init()
        {
            mFontTitles = ResourceList.getInstance().FontTitles;
            mFontMain = ResourceList.getInstance().FontMain;

            // Both dictionaries are rebuilt on every init, so a reload after clear also replaces
            // the fallback.
            mStrings = new Dictionary<string, string>();
            mFallbackStrings = new Dictionary<string, string>();

            mLoadingHints = new List<string>();

            string code = Singleton<Profile>.getInstance().getLanguage();
            loadLanguage(code);

            // The indexer reads only the primary dictionary and throws if the loaded language
            // lacks "language_name".
            string languageName = mStrings["language_name"];
            // 0x4E00–0x9FFF is the Unicode CJK Unified Ideographs block; if the language's own
            // name contains any such character, the title font is switched.
            if(anyCharInRange(languageName, 0x4E00, 0x9FFF)) 
                mFontTitles = ResourceList.getInstance().FontTitlesChinese;
            
            mInited = true;
        }

        private static bool anyCharInRange(string str, int min, int max)
        {
            for(int i = 0; i < str.Length; i++)
            {
                var c = str[i];
                // Compares the UTF-16 code unit value of the char against the int bounds.
                if(c >= min && c <= max) return true;
            }
            return false;
        }

        static void loadLanguage(string code)
        {
            // The first source that has a main file wins, and only that one source fills the
            // primary dictionary.
            bool found = loadLanguageFromFolder(ExtraStringsFolder, code, mStrings);

            if (!found)
            {
                List<string> itemPaths = Singleton<ServerInterfaceManager>.getInstance().getWorkshopItems();
                if (itemPaths != null)
                {
                    for (int i=0; i < itemPaths.Count; i++)
                    {
                        if (loadLanguageFromFolder(itemPaths[i], code, mStrings))
                        {
                            found = true;
                            break;
                        }
                    }
                }
            }

            if (!found)
            {
                loadLanguageFromResourcesFolder(DefaultStringsResourcesFolder, code, mStrings);
            }

            // For English no fallback is loaded. For other languages the fallback is loaded
            // without hints, so hints never come from two languages.
            if (code != "en")
            {
                // For example, code "de" fills the primary dictionary from de_main, de_help and
                // de_tutorial, and the fallback from en_main, en_help and en_tutorial.
                loadLanguageFromResourcesFolder(DefaultStringsResourcesFolder, "en", mFallbackStrings, false);
            }

            if (mStrings.ContainsKey("plural_endings"))
            {
                // Splits on single spaces, so two spaces in a row produce an empty ending.
                PluralEndings = mStrings["plural_endings"].Split(' ');
            }
            else
            {
                PluralEndings = new string[] { }; // Avoid NPEs on translations that don't have it
            }

            // Runs after the fallback is loaded, so there are English keys to compare against.
            checkExistingStrings();
        }

        static void checkExistingStrings()
        {
            if (mFallbackStrings != null)
            {
                int missingStringsCount = 0;
                foreach (string key in mFallbackStrings.Keys)
                {
                    // Every English key absent from the chosen language is logged once, and a
                    // single toast reports the total.
                    if (!mStrings.ContainsKey(key))
                    {
                        ++missingStringsCount;
                        Debug.LogWarning("Missing string: " + key + ", in language: " + Singleton<Profile>.getInstance().getLanguage());
                    }
                }
                
                if (missingStringsCount > 0)
                {
                    ErrorManager.setToastMessage("Language '" + Singleton<Profile>.getInstance().getLanguage() + "' is missing " + missingStringsCount + " strings. See log file for more details.", 10F);
                }
            }
        }

        /// <param name="folderPath">Path of folder containing language files</param>
        /// <param name="code">Language code for files to load</param>
        static void loadLanguageFromResourcesFolder(string folderPath, string code, Dictionary<string, string> dictionary, bool loadHints = true)
        {
            // Resource paths carry no extension. Exactly three files are loaded: main, help and
            // tutorial.
            loadFile(folderPath + "/" + code + "_main", dictionary, loadHints);
            loadFile(folderPath + "/" + code + "_help", dictionary, loadHints);
            loadFile(folderPath + "/" + code + "_tutorial", dictionary, loadHints);
        }

        // Returns true if a main language file is found in the folder
        static bool loadLanguageFromFolder(string folderPath, string code, Dictionary<string, string> dictionary, bool loadHints = true)
        {
            // The main file only gates loading. Once it exists, every code_*.xml file in the
            // folder is loaded, the main file included. Because loadFile keeps the first value for
            // a duplicate key, the order of files decides which value wins.
            string mainLanguageFilePath = folderPath + "/" + code + "_main.xml";
            if (System.IO.File.Exists(mainLanguageFilePath))
            {
                string[] files = System.IO.Directory.GetFiles(folderPath, code + "_*.xml");
                for (int i=0; i < files.Length; i++)
                {
                    loadFile(files[i], dictionary, loadHints);
                }
                return true;
            }
            return false;
        }

        // Returns true if there were files to load
        static bool loadStringsFromFolder(string folderPath, string code, Dictionary<string, string> dictionary)
        {
            if (System.IO.Directory.Exists(folderPath))
            {
                string[] files = System.IO.Directory.GetFiles(folderPath, code + "_*.xml");
                for (int i=0; i < files.Length; i++)
                {
                    loadFile(files[i], dictionary, false);
                }
                return files.Length > 0;
            }
            return false;
        }

        /// <summary>
        /// Empties the primary strings and the hints, but not the fallback, the fonts or the plural
        /// endings; the next get runs init, which rebuilds them all.
        /// </summary>
        public static void clear()
        {
            mInited = false;
            mStrings.Clear();
            mLoadingHints.Clear();
        }

        /// <summary>
        /// Challenge strings go into mStrings. Since loadFile keeps existing keys, they cannot
        /// override strings that are already loaded. English is tried only when no file for the
        /// requested code exists.
        /// </summary>
        public static void loadChallengeStrings(string challengeFolder, string code)
        {
            // Load the requested language, or fall back to English if not found
            if (System.IO.Directory.Exists(challengeFolder))
            {
                bool loaded = loadStringsFromFolder(challengeFolder, code, mStrings);
                if (!loaded) loadStringsFromFolder(challengeFolder, "en", mStrings);
            }
        }

        static void loadFile(string path, Dictionary<string, string> strings, bool loadHints)
        {
            // Removes every ".xml" occurrence from the path before trying Resources.Load; if that
            // finds nothing, the path is read from disk as given.
            TextAsset textAsset = (TextAsset)Resources.Load(path.Replace(".xml", string.Empty));

            XmlDocument doc = new XmlDocument();

            string xmlText;
            if (textAsset != null)
            {
                xmlText = textAsset.text;
            }
            else
            {
                xmlText = System.IO.File.ReadAllText(path);
            }

            if(xmlText == null) Debug.LogError("Could not load text file at path: " + path);

            try
            {
                doc.LoadXml(xmlText);
            }
            catch (XmlException e)
            {
                Debug.LogError("Error loading XML file: " + path + ". Exception: " + e);
                // A malformed file is logged and skipped as a whole, so none of its strings are
                // added.
                return;
            }

            XmlNode stringsNode = doc["strings"];
            foreach (XmlNode child in stringsNode.ChildNodes)
            {
                if (child.Name == "string")
                {
                    // The key is taken from the first attribute, whatever its name; the value is
                    // the element's inner text.
                    string key = child.Attributes[0].Value;
                    string value = child.InnerText;

                    // The first definition of a key wins; later duplicates are logged and ignored.
                    if (!strings.ContainsKey(key))
                    {
                        strings.Add(key, value);

                        // Any key containing the string 'loading_hint' is a loading screen hint
                        if (loadHints && key.Contains("loading_hint"))
                        {
                            mLoadingHints.Add(value);
                        }
                    }
                    else
                    {
                        Debug.LogWarning("Duplicate string: " + key);
                    }
                }
            }

            Debug.Log("Loaded strings from "+path+", totalling "+strings.Count);
        }

        public static bool exists(string key)
        {
            // Unlike get, this does not call init, so the dictionaries must already exist.
            return mStrings.ContainsKey(key) || mFallbackStrings.ContainsKey(key);
        }

        public static string[] getPluralEndings()
        {
            return PluralEndings;
        }

        /// <summary>
        /// Parenthesised tokens in string values are replaced by get with the game title or with
        /// key-binding descriptions.
        /// </summary>
        const string GameTitle = "(game_title)";
        const string CameraMoveKeys = "(camera_move_keys)";
        const string CameraRotateKeys = "(camera_rotate_keys)";
        const string CameraZoomKeys = "(camera_zoom_keys)";
        const string GameSpeedFasterKey = "(game_speed_faster_key)";
        const string ToggleShowTopsKey = "(toggle_show_tops_key)";

        /// <summary>
        /// Looks up the key in the primary dictionary, then the fallback, then substitutes
        /// placeholders. For example, "Press (game_speed_faster_key)(n)(1) left" with param1 "3"
        /// becomes "Press " plus the bound key, then a newline, then "3 left".
        /// </summary>
        public static string get(string key, string param1, string param2, string param3)
        {
            if (!mInited)
            {
                init();
            }

            string result = tryGetValue(key, mStrings);
            if (result == null)
            {
                result = tryGetValue(key, mFallbackStrings);
            }

            // The string has placeholders
            if (result != null && result.IndexOf("(") != -1)
            {
                KeyBindingManager keyBindingManager = KeyBindingManager.getInstance();
                if (result.IndexOf(GameTitle) != -1)
                {
                    // The title comes from its own key through a nested get.
                    result = result.Replace(GameTitle, get("game_title"));
                }

                if (result.IndexOf(CameraMoveKeys) != -1)
                {
                    result = result.Replace(CameraMoveKeys, keyBindingManager.getCameraMoveDescription());
                }
                if (result.IndexOf(CameraRotateKeys) != -1)
                {
                    result = result.Replace(CameraRotateKeys, keyBindingManager.getCameraRotateDescription());
                }
                if (result.IndexOf(CameraZoomKeys) != -1)
                {
                    result = result.Replace(CameraZoomKeys, keyBindingManager.getCameraZoomDescription());
                }

                if (result.IndexOf(GameSpeedFasterKey) != -1)
                {
                    result = result.Replace(GameSpeedFasterKey, keyBindingManager.getGameSpeedFasterKey());
                }
                if (result.IndexOf(ToggleShowTopsKey) != -1)
                {
                    result = result.Replace(ToggleShowTopsKey, keyBindingManager.getToggleShowTopsKey());
                }

                // "(n)" is always replaced. A numbered token is replaced only when its parameter
                // is non-null, so "(2)" stays literal when param2 is null.
                result = result.Replace("(n)", "\n");
                if (param1 != null)
                {
                    result = result.Replace("(1)", param1);
                }

                if (param2 != null)
                {
                    result = result.Replace("(2)", param2);
                }

                if (param3 != null)
                {
                    result = result.Replace("(3)", param3);
                }
            }

            if (result == null)
            {
                // For example, a missing key "foo" shows as "[foo]".
                result = "[" + key + "]"; // Result should never be null, even if it is a missing string
            }

            return result;
        }

        static string tryGetValue(string key, Dictionary<string, string> strings)
        {
            string result = null;
            // A null dictionary yields null instead of throwing.
            if(strings != null) strings.TryGetValue(key, out result);
            return result;
        }

        public static string get(string key)
        {
            return get(key, null, null, null);
        }

        public static string get(string key, float param1)
        {
            // float.ToString uses the current culture, so the decimal separator follows the system
            // locale.
            return get(key, param1.ToString(), null, null);
        }

        public static string get(string key, string param1)
        {
            return get(key, param1, null, null);
        }

        public static string get(string key, int param1, int param2)
        {
            return get(key, param1.ToString(), param2.ToString(), null);
        }

        public static string get(string key, string param1, string param2)
        {
            return get(key, param1, param2, null);
        }

        public static string getRandomLoadingHint()
        {
            // Random.Range with int arguments excludes the maximum, so the index stays below
            // Count. At least one hint must have been loaded for this to work.
            return mLoadingHints[Random.Range(0, mLoadingHints.Count)];
        }

        /// <summary>
        /// Starts with the built-in codes, then adds codes from the extra folder and workshop
        /// items. Only scanExtraFolder skips codes already in the list.
        /// </summary>
        public static List<string> getAllLanguageCodes()
        {
            List<string> result = new List<string>();

            foreach(string value in mSystemLanguages.Values)
            {
                result.Add(value);
            }

            // Scan include folder for extra languages
            if (Directory.Exists(ExtraStringsFolder))
            {
                scanExtraFolder(ExtraStringsFolder, result);
            }

            // Also scan for workshop include folders
            List<string> itemPaths = Singleton<ServerInterfaceManager>.getInstance().getWorkshopItems();
            if (itemPaths != null)
            {
                for (int i=0; i < itemPaths.Count; i++)
                {
                    scanExtraFolder(itemPaths[i], result);
                }
            }

            return result;
        }

        static void scanExtraFolder(string folderPath, List<string> codes)
        {
            try
            {
                // Only IOException is caught; other exceptions from enumerating files propagate to
                // the caller.
                string[] files = Directory.GetFiles(folderPath, "*.xml");
                foreach (string file in files)
                {
                    string code = string.Empty;
                    if (isMainLanguageFile(Path.GetFileName(file), out code))
                    {
                        if (!codes.Contains(code))
                        {
                            codes.Add(code);
                        }
                    }
                }
            }
            catch (IOException e)
            {
                Debug.LogError("Exception trying to enumerate translation files: " + e.Message);
            }
        }

        static bool isMainLanguageFile(string filename, out string code)
        {
            code = null;
            // Accepts only names of exactly 11 characters with "_" at index 2 that end in
            // "main.xml". For example, "fr_main.xml" yields "fr", while "pt-br_main.xml" fails the
            // length test.
            if (filename.Length == "en_main.xml".Length && filename[2] == '_' && filename.EndsWith("main.xml"))
            {
                code = filename.Substring(0, 2);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps Unity system languages to two-letter codes, and also serves as the base list in
        /// getAllLanguageCodes.
        /// </summary>
        private static Dictionary<SystemLanguage, string> mSystemLanguages = new Dictionary<SystemLanguage, string>()
        {
            { SystemLanguage.English, "en" },
            { SystemLanguage.German, "de" },
            { SystemLanguage.French, "fr" },
            { SystemLanguage.Spanish, "es" }
        };

        /// <summary>
        /// TryGetValue sets code to null when the language is unmapped, which is why "en" is
        /// returned explicitly instead of code.
        /// </summary>
        public static string getLanguageCode(SystemLanguage language)
        {
            string code = "en";
            if (mSystemLanguages.TryGetValue(language, out code))
            {
                return code;
            }

            return "en"; // Default language
        }

        public static Font getFontTitles()
        {
            return mFontTitles;
        }

        public static Font getFont()
        {
            return mFontMain;
        }
    }
}
