/*
 * Serializable bundle of settings for the shared helper services. GameInstaller.InstallHelpers
 * splits it into separate bindings, and its fx and popup settings also supply factory prefabs.
 */
using UnityEngine;
using Template.Helpers;

namespace Template.Nordemex
{
	[System.Serializable]
	public class HelpersSettings
	{
		public TimerSettings timerSettings;
		public SoundSettings soundSettings;
		public DataManager.Settings dataSettings;
		public SaveUtillity.Settings saveUtilitySettings;
		public Localization.Settings localizationSettings;
		public GameInfo.Settings gameInfoSettings;
		public MenuManager.Settings menuSettings;
		public UISelectorInstaller.Settings uISelectorSettings;
		public FxManager.Settings fxManagerSettings;
		public PopUpManager.Settings popupManagerSettings;
		
	}
}
