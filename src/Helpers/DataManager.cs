/*
 * Builds Resources-relative folder and file paths from a serializable Settings block, each name
 * coming from Tools.OrDefault of a setting and its built-in default. Construct takes the injected
 * Settings and resolves the two separators once. ReturnFolderPath joins the project folder with
 * one or two subfolders. ReturnFilePath builds the text-file paths on top of the texts folder,
 * optionally adding a language suffix to the locale and content file names.
 */
using System;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    [Serializable]
	public class DataManager
	{
		public string defaultLanguage = "en";
		public string defaultTextsFolder = "Texts";
		public string defaultImagesFolder = "Images";
		public string defaultSoundsFolder = "Sounds";
		public string defaultLocaleFolder = "Locale";
		public string defaultContentFolder = "Content";
		public string defaultSpeechFolder = "Speech";

		public string defaultContentFile = "content";
		public string defaultLocaleFile = "locale";
		public string defaultGameInfoFile = "gameInfo";
		public string defaultLanguagesFile = "languages";

		public string fileNameSeparator = "-";
		public string folderSeparator = "/";

		/// <summary>
		/// Until Construct runs, this is a fresh Settings whose strings are all null.
		/// </summary>
		public Settings settings = new Settings();
		[Serializable]
		public class Settings
		{
			public bool debugFilenames;
			public bool debugContent;

			public string resourcesProjectFolder;

            public string language;

            public string fileNameSeparator;
			public string folderSeparator;

			public string textsFolder;
			public string imagesFolder;
			public string soundsFolder;
			public string speechFolder;
			public string localeFolder;
			public string contentFolder;

			public string localeFile;
			public bool localeFilenameLanguage;

			public string contentFile;
			public bool contentFilenameLanguage;

			public string gameInfoFile;
			public string languagesFile;

		}

		[Inject] public void Construct (Settings settings) {

			this.settings = settings;

			// Only the separators are resolved here. Every other name is resolved on each path
			// call, so later edits to settings take effect.
			fileNameSeparator = Tools.OrDefault(settings.fileNameSeparator, fileNameSeparator);
			folderSeparator = Tools.OrDefault(settings.folderSeparator, folderSeparator);
		}

		public string ReturnFolderPath (PathFolderType pathFolderType) {

			// resourcesProjectFolder has no fallback and is used as is, and every result ends with
			// the separator. With project folder "Game" and defaults, sounds gives "Game/Sounds/",
			// speech nests inside sounds as "Game/Sounds/Speech/", locale gives
			// "Game/Texts/Locale/", and any other type gives "Game/".
			return settings.resourcesProjectFolder + folderSeparator +
				
				(pathFolderType == PathFolderType.texts ? Tools.OrDefault(settings.textsFolder, defaultTextsFolder) + folderSeparator :
				pathFolderType == PathFolderType.images ? Tools.OrDefault(settings.imagesFolder, defaultImagesFolder) + folderSeparator :
				pathFolderType == PathFolderType.sounds ? Tools.OrDefault(settings.soundsFolder, defaultSoundsFolder) + folderSeparator :
				pathFolderType == PathFolderType.speech ? Tools.OrDefault(settings.soundsFolder, defaultSoundsFolder) + folderSeparator + Tools.OrDefault(settings.speechFolder, defaultSpeechFolder) + folderSeparator :
                pathFolderType == PathFolderType.locale ? Tools.OrDefault(settings.textsFolder, defaultTextsFolder) + folderSeparator + Tools.OrDefault(settings.localeFolder, defaultLocaleFolder) + folderSeparator :
				pathFolderType == PathFolderType.content ? Tools.OrDefault(settings.textsFolder, defaultTextsFolder) + folderSeparator + Tools.OrDefault(settings.contentFolder, defaultContentFolder) + folderSeparator : string.Empty);
		}

		public string ReturnFilePath (PathFileType pathFileType) {

			// File paths carry no extension. With project folder "Game", defaults and
			// localeFilenameLanguage on, locale gives "Game/Texts/Locale/locale-en". The languages
			// file never gets the suffix ("Game/Texts/Locale/languages"). gameInfo sits directly
			// in the texts folder as "Game/Texts/gameInfo", and an unknown type gives an empty
			// string.
			return pathFileType == PathFileType.locale ? ReturnFolderPath(PathFolderType.texts) + Tools.OrDefault(settings.localeFolder, defaultLocaleFolder) + folderSeparator + Tools.OrDefault(settings.localeFile, defaultLocaleFile) + (settings.localeFilenameLanguage ? fileNameSeparator + Tools.OrDefault(settings.language, defaultLanguage) : string.Empty) :
                          pathFileType == PathFileType.languages ? ReturnFolderPath(PathFolderType.texts) + Tools.OrDefault(settings.localeFolder, defaultLocaleFolder) + folderSeparator + Tools.OrDefault(settings.languagesFile, defaultLanguagesFile) :
				          pathFileType == PathFileType.content ? ReturnFolderPath(PathFolderType.texts) + Tools.OrDefault(settings.contentFolder, defaultContentFolder) + folderSeparator + Tools.OrDefault(settings.contentFile, defaultContentFile) + (settings.contentFilenameLanguage ? fileNameSeparator + Tools.OrDefault(settings.language, defaultLanguage) : string.Empty) :
				          pathFileType == PathFileType.gameInfo ? ReturnFolderPath(PathFolderType.texts) + Tools.OrDefault(settings.gameInfoFile, defaultGameInfoFile) : string.Empty;
		}
	}
}
