/*
 * Saves and loads typed data as JSON files under Application.persistentDataPath, choosing the file
 * name from a SaveFileType through its Settings copy. Save serializes the data, encrypts it with
 * the AES helper if enabled, and overwrites the file. Load reads the file, decrypts it if enabled,
 * and deserializes it, so both sides must run with the same encryption settings. SetActiveUser
 * changes the user-data file name for later calls.
 */
using System;
using System.IO;

using UnityEngine;

using Zenject;
using Newtonsoft.Json;

namespace Template.Helpers{
	public class SaveUtillity
	{
		public Settings settings;
		public string folderSeparator = "/";

		/// <summary>
		/// Copies the injected settings, so SetActiveUser changes only this instance's copy, not
		/// the object bound in the container.
		/// </summary>
		[Inject] public SaveUtillity(Settings settings){
			this.settings = new Settings(settings);
		}
		public void SetActiveUser(string userName){
			settings.userDataFileName = userName;
		}

		public void Save<T>(T saveData, SaveFileType fileType, bool debugOn = true, string fileSubType=null) {
			
			// A non-empty fileSubType is appended directly to the name: name "profile" with
			// subtype "_2" gives persistentDataPath + "/profile_2".
			var filePath = Application.persistentDataPath + folderSeparator + settings.ReturnFileNameFromType( fileType) +  (!fileSubType.IsNullOrEmpty() ? fileSubType : string.Empty);

			var fileContent = JsonConvert.SerializeObject(saveData, Formatting.Indented);

			if (debugOn){
				Debug.Log("Saving " + filePath + "\n" + fileContent);
			}
			
			if (settings.useEncryption)
			{
				fileContent = AES.Encrypt(fileContent, settings.encryptionPassword, settings.encryptionSalt, settings.encryptionInitialVector);
			}

			// CreateText creates the file or empties an existing one; WriteAllText then writes the
			// whole content, replacing any earlier save.
			var stream = File.CreateText(filePath);
			stream.Close();

			File.WriteAllText(filePath, fileContent);
		}

		public T Load<T>(SaveFileType fileType, bool debugOn = true, string fileSubType = null)  {

			var data = default(T);
			var filePath = Application.persistentDataPath + folderSeparator + settings.ReturnFileNameFromType( fileType) + (!fileSubType.IsNullOrEmpty() ? fileSubType :string.Empty);
			
			if (debugOn){
				Debug.Log("Loading " + filePath);
			}

			// A missing file yields default(T) and a warning that is logged even when debugOn is
			// false.
			if (File.Exists(filePath) ){
				
				var fileContents = File.ReadAllText(filePath);

				if (settings.useEncryption){
					fileContents = AES.Decrypt(fileContents, settings.encryptionPassword, settings.encryptionSalt, settings.encryptionInitialVector);
				}
				
				if (debugOn){
					Debug.Log("Loaded file: \n" + fileContents);
				}

				data = JsonConvert.DeserializeObject<T>(fileContents);

				if (debugOn){
					Debug.Log("Serialized data: \n" + JsonConvert.SerializeObject(data, Formatting.Indented));
				}
				
				return (data != null) ? data : default(T);
			}
			else
			{
				Debug.LogWarning(filePath + " not exists");
				return default(T);
			}
		}
		
		[Serializable]
		public class Settings
		{
			public string userDataFileName;
			public string settingsFileName;
			public string userListFileName;
			public string activationFileName;
			
			public bool useEncryption;
			public string encryptionPassword;
			public string encryptionSalt;
			[Tooltip("Needs to be 16 ASCII characters long")]
			public string encryptionInitialVector;

			public Settings(Settings settings)
			{
				userDataFileName = settings.userDataFileName;
				settingsFileName = settings.settingsFileName;
				userListFileName = settings.userListFileName;
				activationFileName = settings.activationFileName;
				
				useEncryption = settings.useEncryption;
				encryptionPassword = settings.encryptionPassword;
				encryptionSalt = settings.encryptionSalt;
				encryptionInitialVector = settings.encryptionInitialVector;
			}


			/// <summary>
			/// userList and userData map to their own names; any other value falls back to
			/// settingsFileName.
			/// </summary>
			public string ReturnFileNameFromType(SaveFileType saveFileType){
				return (saveFileType == SaveFileType.userList) ? userListFileName : (saveFileType == SaveFileType.userData) ? userDataFileName : settingsFileName;
			}
		}
	}
}
