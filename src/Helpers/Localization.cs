/*
 * Loads the available languages and the per-language text tables from JSON resources, picks the
 * current table, and answers text lookups by key. Init fixes the order: languages come first
 * because, in multi-file mode, one locale file is loaded per listed language code; then the tables
 * are loaded, then a language is selected, then a fallback reload runs. Tables come either from
 * one file holding every language or from separate files named by the locale path, a separator and
 * the language code. Lookups try the selected language, then the default language, and finally
 * return an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using Newtonsoft.Json;

namespace Template.Helpers
{
public class Localization
{
    [Serializable]
    public class Settings
    {
        public bool debugOn;
        public bool singleLocaleFile;
    }

    public string selectedLanguage;
    /// <summary>
    /// Keys are the language codes used to find locale files; values are taken as they appear in
    /// the languages JSON, in the same order.
    /// </summary>
    public List<KeyValuePair<string, string>> languages = new List<KeyValuePair<string, string>>();
    public Settings settings = new Settings();
    
    private string localeFilename;
    /// <summary>
    /// Maps each language code to its own key-to-text table.
    /// </summary>
    private Dictionary<string, Dictionary<string, string>> localeDictionaries;
    private Dictionary<string, string> currentLocale;
    private Dictionary<string, string> defaultLocale;
    
    private DataManager dataManager;

    [Inject]
    public void Construct(Settings settings, DataManager dataManager)
    {
        this.settings = settings;
        this.dataManager = dataManager;
        Init();
    }

    public void Init()
    {
        LoadLanguages();
        LoadLocales();
        SelectLocale(dataManager.settings.language);
        CheckLocale();
    }

    public void LoadLanguages()
    {
        LoadLanguagesFromFile(dataManager.ReturnFilePath(PathFileType.languages));
    }

    public void LoadLanguagesFromFile(string fileName)
    {
        string t = Tools.LoadResourceTextAsset(fileName, dataManager.settings.debugFilenames, dataManager.settings.debugContent);
        LoadLanguagesFromJson(t);
    }

    public void LoadLanguagesFromJson(string jsonText)
    {
        // Expects a flat JSON object of string pairs; its keys become the language codes.
        Dictionary<string, string> json = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonText);
        languages = json.ToList();
    }

    public void LoadLocales()
    {
        // In single-file mode the whole JSON must be an object keyed by language code, each
        // holding that language's table.
        if (settings.singleLocaleFile)
        {
            localeFilename = dataManager.ReturnFilePath(PathFileType.locale);
            LoadLocaleFromFile(localeFilename);
        }
        else
        {
            foreach (var language in languages)
            {
                AddLocaleLanguage(language.Key);
            }
        }
    }

    public void CheckLocale()
    {
        // Runs only when the selection left either table unset; it reloads from localeFilename and
        // then reselects the default language.
        if (currentLocale == null || defaultLocale == null)
        {
            LoadLocaleFromFile(localeFilename);
            SelectLocale(dataManager.defaultLanguage);
        }
    }

    public void LoadLocaleFromFile(string fileName)
    {
        string t = Tools.LoadResourceTextAsset(fileName);
        
        if(settings.debugOn)
        {
            Debug.Log(t);
        }
        
        LoadLocaleFromJson(t);
    }
    
    public void LoadLocaleFromJson(string jsonText)
    {
        localeDictionaries = JsonToDictionary(selectedLanguage, jsonText);
    }
    
    private void AddLocaleLanguage(string language)
    {
        // Skips languages that are already loaded, so repeated calls do not read the same file
        // twice.
        if (localeDictionaries == null || (localeDictionaries != null && localeDictionaries.ContainsKey(language) == false))
        {
            string fileName = dataManager.ReturnFilePath(PathFileType.locale) + dataManager.fileNameSeparator + language;
            string t = Tools.LoadResourceTextAsset(fileName);
            AddLocaleFromJson(t, language);
        }
    }
    
    public void AddLocaleFromJson(string jsonText, string language)
    {
        // Null or empty text is ignored, so a language with no file simply gets no table.
        if (jsonText.IsNullOrEmpty() == false)
        {
            if (localeDictionaries == null)
            {
                localeDictionaries = new Dictionary<string, Dictionary<string, string>>();
            }
            else if (localeDictionaries.ContainsKey(language))
            {
                Debug.LogWarning("Language: " + language + " already in locale");
                return;
            }
            
            if(settings.debugOn)
            {
                Debug.Log(jsonText);
            }
            
            // Each per-language file must still be wrapped in its own code, for example {"en":
            // {"title": "Hello"}} for language "en"; if the outer key differs, the indexer throws
            // KeyNotFoundException.
            localeDictionaries.Add(language, JsonToDictionary(language, jsonText)[language]);
        }
    }

    public void SelectLocale(string language)
    {
        selectedLanguage = language;
        // The default language's table must exist, or this indexer throws; an unknown selected
        // language falls back to the default table without a warning.
        defaultLocale = localeDictionaries[dataManager.defaultLanguage];
        currentLocale = localeDictionaries.ContainsKey(selectedLanguage) ? localeDictionaries[selectedLanguage] : defaultLocale;
    }

    public string Txt(string key)
    {
        // A key that is in neither table logs a warning and yields an empty string.
        string localeTxt = string.Empty;

        if (currentLocale != null && currentLocale.ContainsKey(key))
        {
            localeTxt = currentLocale[key];
        }
        else if (defaultLocale.ContainsKey(key))
        {
            localeTxt = defaultLocale[key];
        }
	    else
        {
            Debug.LogWarning("Locale " + key + " not exists");
        }

        return localeTxt;
    }

    public List<KeyValuePair<string, string>> ReturnEntries(string baseText)
    {
        var items = new List<KeyValuePair<string, string>>();
        
        if (currentLocale != null)
        {
            // Keys are matched by substring, not by prefix, so "menu" matches both "menu_title"
            // and "main_menu"; with no current locale the method returns null, not an empty list.
            items = currentLocale.Where(item => item.Key.Contains(baseText)).ToList();
        }
        else
        {
            Debug.LogWarning("Missing current locale");
            items = null;
        }

        return items;
    }

    public Dictionary<string, Dictionary<string, string>> JsonToDictionary(string language, string jsonText)
    {
        // Parses the full two-level structure of language code, then key, then text; callers pick
        // the language they need from the result.
        return JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(jsonText);
    }

    private bool GlossaryContainsKey(Dictionary<string, string> glossary, string key)
    {
        return glossary != null && glossary.Where(t => t.Key == key).Any();
    }

    private string TextFromKey(Dictionary<string, string> glossary, string key)
    {
        return glossary != null ? glossary.FirstOrDefault(t => t.Key == key).Value : null;
    }

}
}
