/*
 * Loads a JSON text asset that maps language codes to key/value tables and keeps only the table
 * for the current DataManager language, or the "en" table when that language is absent.
 * ReturnEntry loads on first use and looks keys up, while ReturnGameInfoString joins the values
 * into one text.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
	public class GameInfo
	{
		public Settings settings = new Settings();

		public Dictionary<string, string> entries;

        private DataManager dataManager;

        [Inject] public void Construct (Settings settings, DataManager dataManager) {
            
            this.settings = settings;
            this.dataManager = dataManager;
        }

        public bool HasLoaded () {
            return entries != null;
        }

        public void LoadInfoFiles () {
         
            var json = Helpers.Tools.LoadResourceTextAsset(dataManager.ReturnFilePath(PathFileType.gameInfo), settings.debugOn, settings.debugOn);

            if (json != null) {

                Dictionary<string, Dictionary<string, string>> container = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>> (json);
                // Only one language table is kept; the outer dictionary is discarded.
                entries = container[container.ContainsKey(dataManager.settings.language) ? dataManager.settings.language : "en"];
                    
                if (settings.debugOn) {
                    Debug.Log(ReturnGameInfoString(false));
                }
            }
            else {
                Debug.LogWarning("GameInfo file: " + dataManager.ReturnFilePath(PathFileType.gameInfo) + " not found");
            }
        }

        public string ReturnGameInfoString (bool doubleLine) {
           
            var result = string.Empty;

            if (entries != null) {

                foreach (var info in entries) {
                    // Keys are dropped; each value ends with one newline, or two when doubleLine
                    // is set.
                    result += info.Value + "\n" + (doubleLine ? "\n" : string.Empty);
                }
            }
            return result;
        }

        public string ReturnEntry (string key) {

            if (!HasLoaded()) {
                // When loading fails, entries stays null, so each later call tries the load again.
                LoadInfoFiles();
            }
            string value = string.Empty;
            // An unloaded file gives the empty string, but a missing key gives null because
            // TryGetValue resets value on a miss.
            entries?.TryGetValue(key, out value);
            return value;
        }

		[Serializable]
        public class Settings
		{
			public bool debugOn;
            public bool doubleLine;
		}
    }
}
