/*
 * Holds game settings in four string-keyed dictionaries, one each for float, int, bool and string
 * values. They are filled from JSON, either read from a Resources text asset or passed in as text.
 * Awake clears the stored set and loads from resourcesPath when loadOnAwake is on. Every Return,
 * Add, Update and Has method reads settingsDictionaries directly, so a Load call must have
 * succeeded before any of them runs. A lookup of a missing key logs a warning and returns a
 * fallback, and UpdateSetting inserts missing keys through AddSetting.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Template.Helpers
{
    public class GameSavedSettings : MonoBehaviour
    {
        public bool debugOn;
        public bool loadOnAwake;
        public string resourcesPath;

        [HideInInspector]
        public SettingsDictionaries settingsDictionaries;

        private void Awake()
        {
            // Clearing here drops any instance created for the serialized field, so the field
            // stays null until a load succeeds.
            settingsDictionaries = null;

            if (loadOnAwake)
            {
                LoadSettingsFromResources(resourcesPath);
            }
        }

        public void LoadSettingsFromResources(string filePath)
        {
            // Passes debugOn on to the resource loader and sends whatever text comes back down the
            // JSON path.
            LoadSettingsFromJsonText(Tools.LoadResourceTextAsset(filePath, debugOn));
        }

        public void LoadSettingsFromJsonText(string jsonText)
        {
            // The JSON must be an object with settingsFloat, settingsInt, settingsBool and
            // settingsString members, each a map from key to value. Members missing from the text
            // keep the empty dictionaries set by the field initializers. Null text, as a missing
            // resource gives, makes a null result.
            SettingsDictionaries settingsDictionaries = jsonText != null ? JsonConvert.DeserializeObject<SettingsDictionaries>(jsonText) : null;
            LoadSettingsDictionaries(settingsDictionaries);
        }

        public void LoadSettingsDictionaries(SettingsDictionaries loadedDictionaries)
        {
            // A null result leaves the current settingsDictionaries as it was and only logs a
            // warning.
            if (loadedDictionaries != null)
            {
                this.settingsDictionaries = loadedDictionaries;
                if (debugOn)
                {
                    // The four maps are serialized one after another into a single log entry, in
                    // the order float, int, bool, string.
                    Debug.Log("GameSaveSettings: " + JsonConvert.SerializeObject(loadedDictionaries.settingsFloat, Formatting.Indented)
                    + JsonConvert.SerializeObject(loadedDictionaries.settingsInt, Formatting.Indented)
                    + JsonConvert.SerializeObject(loadedDictionaries.settingsBool, Formatting.Indented)
                    + JsonConvert.SerializeObject(loadedDictionaries.settingsString, Formatting.Indented));
                }
            }
            else
            {
                Debug.LogWarning("Cannot load Settings List");
            }
        }

        public int ReturnSettingInt(string key)
        {
            if (settingsDictionaries.settingsInt.ContainsKey(key))
            {
                return settingsDictionaries.settingsInt[key];
            }
            else
            {
                Debug.LogWarning("Game Setting key " + key + " not found in settingsInt");
                // A stored -1 and a missing key return the same value, so the return alone does
                // not tell them apart.
                return -1;
            }
        }

        public float ReturnSettingFloat(string key)
        {
            if (settingsDictionaries.settingsFloat.ContainsKey(key))
            {
                return settingsDictionaries.settingsFloat[key];
            }
            else
            {
                Debug.LogWarning("Game Setting key " + key + " not found in settingsFloat");
                // Same fallback as the int lookup: a missing key yields -1, which is
                // indistinguishable from a stored -1.
                return -1;
            }
        }

        public bool? ReturnSettingBool(string key)
        {
            if (settingsDictionaries.settingsBool.ContainsKey(key))
            {
                return settingsDictionaries.settingsBool[key];
            }
            else
            {
                Debug.LogWarning("Game Setting key " + key + " not found in settingsBool");
                // The nullable return lets a missing key (null) be told apart from a stored false.
                return null;
            }
        }

        public string ReturnSettingString(string key)
        {
            if (settingsDictionaries.settingsString.ContainsKey(key))
            {
                return settingsDictionaries.settingsString[key];
            }
            else
            {
                Debug.LogWarning("Game Setting key " + key + " not found in settingsString");
                // null marks a missing key, but a stored null string returns the same.
                return null;
            }
        }

        public void AddSetting(string key, int value)
        {
            if (debugOn)
            {
                Debug.Log("AddSetting Int Key: " + key + "Value: " + value);
            }
            // Dictionary.Add throws ArgumentException when the key already exists. UpdateSetting
            // only calls this after ContainsKey has returned false.
            settingsDictionaries.settingsInt.Add(key, value);
        }

        public void AddSetting(string key, float value)
        {
            if (debugOn)
            {
                Debug.Log("AddSetting Float Key: " + key + "Value: " + value);
            }
            settingsDictionaries.settingsFloat.Add(key, value);
        }

        public void AddSetting(string key, bool value)
        {
            if (debugOn)
            {
                Debug.Log("AddSetting Bool Key: " + key + "Value: " + value);
            }
            settingsDictionaries.settingsBool.Add(key, value);
        }

        public void AddSetting(string key, string value)
        {
            if (debugOn)
            {
                Debug.Log("AddSetting String Key: " + key + "Value: " + value);
            }
            settingsDictionaries.settingsString.Add(key, value);
        }

        //Update setting

        public void UpdateSetting(string key, int value)
        {
            if (settingsDictionaries.settingsInt.ContainsKey(key))
            {
                // An existing key is overwritten in place, while a new key goes through
                // AddSetting, which also logs when debugOn is set.
                settingsDictionaries.settingsInt[key] = value;
            }
            else
            {
                AddSetting(key, value);
            }
        }

        public void UpdateSetting(string key, float value)
        {
            if (settingsDictionaries.settingsFloat.ContainsKey(key))
            {
                // Same overwrite-or-add rule as the int overload, applied to settingsFloat.
                settingsDictionaries.settingsFloat[key] = value;
            }
            else
            {
                AddSetting(key, value);
            }
        }

        public void UpdateSetting(string key, bool value)
        {
            if (settingsDictionaries.settingsBool.ContainsKey(key))
            {
                settingsDictionaries.settingsBool[key] = value;
            }
            else
            {
                AddSetting(key, value);
            }
        }

        public void UpdateSetting(string key, string value)
        {
            if (settingsDictionaries.settingsString.ContainsKey(key))
            {
                settingsDictionaries.settingsString[key] = value;
            }
            else
            {
                AddSetting(key, value);
            }
        }

        public bool HasSetting(string key)
        {
            // True means the key exists in at least one of the four maps, not which one. For
            // example, a key stored only as a float gives true here, while ReturnSettingInt for it
            // still logs a warning and returns -1.
            return settingsDictionaries.settingsFloat.ContainsKey(key)
                || settingsDictionaries.settingsInt.ContainsKey(key)
                || settingsDictionaries.settingsBool.ContainsKey(key)
                || settingsDictionaries.settingsString.ContainsKey(key);
        }

        /// <summary>
        /// The same key may appear in several maps independently of each other.
        /// </summary>
        [Serializable]
        public class SettingsDictionaries
        {
            public Dictionary<string, float> settingsFloat = new Dictionary<string, float>();
            public Dictionary<string, int> settingsInt = new Dictionary<string, int>();
            public Dictionary<string, bool> settingsBool = new Dictionary<string, bool>();
            public Dictionary<string, string> settingsString = new Dictionary<string, string>();

            public SettingsDictionaries() { }

            public SettingsDictionaries(Dictionary<string, float> settingsFloat, Dictionary<string, int> settingsInt, Dictionary<string, bool> settingsBool, Dictionary<string, string> settingsString)
            {
                // Keeps references to the dictionaries it is given rather than copying them, so
                // later updates through GameSavedSettings change those same objects.
                this.settingsFloat = settingsFloat;
                this.settingsInt = settingsInt;
                this.settingsBool = settingsBool;
                this.settingsString = settingsString;
            }
        }
    }
}
