/*
 * Startup scene state. On entry it logs the product name and version and copies the timer switch
 * from the timer settings. When running offline with local saves, it restores the saved sound
 * settings. It then moves straight on to the login or level-selection state. It handles no menu
 * events.
 */
using Template.Client;
using Template.Helpers;
using UnityEngine;
using Zenject;

namespace Template.Nordemex
{
    public class SceneStateInit : SceneStateAny
    {
        TimerSettings timerSettings;
        Timer timer;

        ContentManager contentManager;

        SaveUtillity saveUtillity;
        GameSavedSettings gameSavedSettings;
        AudioManager audioManager;
        GameInfo gameInfo;

        /// <summary>
        /// Zenject calls this with method injection. OnStateEnter and LoadGameSettings read the
        /// stored references, so injection has to happen before the state is entered.
        /// </summary>
        [Inject]
        public void Construct(TimerSettings timerSettings, Timer timer, ContentManager contentManager, SaveUtillity saveUtillity, GameSavedSettings gameSavedSettings, AudioManager audioManager, CommManager commManager, GameInfo gameInfo)
        {
            this.timerSettings = timerSettings;
            this.timer = timer;

            this.contentManager = contentManager;

            this.saveUtillity = saveUtillity;
            this.gameSavedSettings = gameSavedSettings;
            this.audioManager = audioManager;
            this.commManager = commManager;
            this.gameInfo = gameInfo;
        }

        public override void OnStateEnter()
        {
            base.OnStateEnter();
           
            Debug.Log(Application.productName + " " + gameInfo.ReturnEntry("version"));

            // The timer switch is copied again on every entry, so a change to timerSettings takes
            // effect the next time this state runs.
            timer.timerOn = timerSettings.timerOn;
           
            // Saved settings are read only when both offlineMode and localSaveData are true.
            // Otherwise the sound settings and audio volumes are left as they are.
            if (commManager.settings.offlineMode && commManager.settings.localSaveData) LoadGameSettings();

            // The state hands over at once. useLoginManager true goes to login; false skips login
            // and goes to level selection.
            ChangeSceneState(gameSettings.gameManagerSettings.useLoginManager ? SceneStates.login : SceneStates.levelSelection);
        }

        void LoadGameSettings()
        {
            // The debugOn flag is passed through to the save utility, both here and on the Save
            // call below.
            gameSavedSettings.LoadSettingsDictionaries(saveUtillity.Load<GameSavedSettings.SettingsDictionaries>(SaveFileType.settings, gameSettings.gameManagerSettings.debugOn));

            // Null dictionaries mean no saved settings were found. In that case four empty
            // dictionaries (float, int, bool, string) are created, the two volume keys are seeded
            // from the current sound settings, and the result is saved so the next start takes the
            // other branch.
            if (gameSavedSettings.settingsDictionaries == null)
            {
                gameSavedSettings.LoadSettingsDictionaries(new GameSavedSettings.SettingsDictionaries(
                    new System.Collections.Generic.Dictionary<string, float>(), 
                    new System.Collections.Generic.Dictionary<string, int>(), 
                    new System.Collections.Generic.Dictionary<string, bool>(), 
                    new System.Collections.Generic.Dictionary<string, string>()));

                // These keys must match the ones read back in the else branch. Add cannot collide
                // here because the dictionaries were just created empty.
                gameSavedSettings.settingsDictionaries.settingsFloat.Add("music-volume", helpersSettings.soundSettings.musicVolume);
                gameSavedSettings.settingsDictionaries.settingsFloat.Add("sfx-volume", helpersSettings.soundSettings.effectsVolume);

                saveUtillity.Save(gameSavedSettings.settingsDictionaries, SaveFileType.settings, gameSettings.gameManagerSettings.debugOn);
           }
            else
            {
                gameSavedSettings.LoadSettingsDictionaries(gameSavedSettings.settingsDictionaries);
                // The stored volumes overwrite helpersSettings and are then pushed to the music
                // and effect sources. For example, a saved "music-volume" of 0.3 ends up on
                // musicSource even if the default was 1.
                helpersSettings.soundSettings.musicVolume = gameSavedSettings.ReturnSettingFloat("music-volume");
                helpersSettings.soundSettings.effectsVolume = gameSavedSettings.ReturnSettingFloat("sfx-volume");

                audioManager.SetVolume(audioManager.musicSource, helpersSettings.soundSettings.musicVolume);
                audioManager.SetVolume(audioManager.effectSource, helpersSettings.soundSettings.effectsVolume);
            }
        }

        public override void OnStateExit(SceneStates newState)
        {
            base.OnStateExit(newState);
        }

        #region GamePlayUI Event Handlers
        /// <summary>
        /// All four menu-event lookups return null, so no UI item is handled while this state is
        /// active.
        /// </summary>
        protected override MenuEvent ReturnMenuEventMethod(string description)
        {
            return null;
        }

        protected override MenuEventString ReturnMenuEventStringMethod(string description)
        {
            return null;
        }

        protected override MenuEvent ReturnMenuEventIndexMethod(int index)
        {
            return null;
        }

        protected override MenuEventInt ReturnMenuEventIntMethod(int parameter)
        {
            return null;
        }
#endregion
    }
}
