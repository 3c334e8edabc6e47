/*
 * Keeps the options screen's music and effects toggles and volume sliders in step with the shared
 * sound settings. Each time the object is enabled, Init copies the stored values into the
 * controls. The hasInit flag stays false while that happens, so any change events it fires are
 * ignored and only real user input changes the settings and the audio.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Template.Helpers;
using Zenject;
using Newtonsoft.Json;
using Template.Client;

namespace Template.Nordemex
{
    public class OptionsGUI : MonoBehaviour
    {
        public Toggle sfxToggle;
        public Toggle musicToggle;
        public Slider sfxSlider;
        public Slider musicSlider;
        public TextMeshProUGUI versionTxt;
        /// <summary>
        /// False during Init and true afterwards. Every event handler below does nothing while it
        /// is false.
        /// </summary>
        bool hasInit;

        [System.Serializable]
        public class Settings
        {
            public bool debugOn = false;
        }
        public Settings settings = new Settings();

        #region DEPENDENCIES

        AudioManager audioManager;
        HelpersSettings helpersSettings;
        MenuManager menuManager;

        [Inject]
        public void Construct(AudioManager audioManager, HelpersSettings helpersSettings, MenuManager menuManager)
        {
            this.audioManager = audioManager;
            this.helpersSettings = helpersSettings;
            this.menuManager = menuManager;
        }

        #endregion DEPENDENCIES

        #region SETUP

        private void OnEnable() {
            Init();
        }

        public void Init() {
            // Setting Toggle.isOn or Slider.value from code fires their change events. Clearing
            // the flag first stops those events from flipping or rewriting the settings being
            // loaded.
            hasInit = false;
            SetToggle(musicToggle, helpersSettings.soundSettings.musicOn);
            SetToggle(sfxToggle, helpersSettings.soundSettings.effectsOn);
            SetSlider(sfxSlider, helpersSettings.soundSettings.effectsVolume);
            SetSlider(musicSlider, helpersSettings.soundSettings.musicVolume);
            Canvas.ForceUpdateCanvases();
            hasInit = true;
        }

        public void UpdateVersionTxt(string txt) {
            Tools.UpdateText(versionTxt, txt);
        }

        public void SetToggle(Toggle toggle, bool enable) {
            if (toggle != null) {
                // The toggle may be unassigned, in which case it is skipped.
                toggle.isOn = enable;
            }
        }

        public void SetSlider(Slider slider, float value) {
            if (slider != null) {
                slider.value = value;
            }
            if (settings.debugOn && slider != null) {
                Debug.Log("Set Slider " + slider.gameObject.name + " value: " + value);
            }
        }

        #endregion SETUP

        #region EVENTS

        public void SfxToggleClicked() {
            if (hasInit) {
                menuManager.PlayDefaultUIButtonSound();
                // Flips the stored flag rather than reading the toggle's state, so the two stay in
                // step only because Init loaded the toggle from this same flag.
                helpersSettings.soundSettings.effectsOn = !helpersSettings.soundSettings.effectsOn;
                if (settings.debugOn) {
                    Debug.Log("Sfx Toggle clicked: " + helpersSettings.soundSettings.effectsOn);
                }
            }
        }

        public void MusicToggleClicked() {
            if (hasInit) {
                menuManager.PlayDefaultUIButtonSound();
                // The assignment flips musicOn and then passes its opposite to PauseMusic.
                // Example: music that was on becomes off, and PauseMusic(true) is called.
                audioManager.PauseMusic(!(helpersSettings.soundSettings.musicOn = !helpersSettings.soundSettings.musicOn));
                if (settings.debugOn) {
                    Debug.Log("Music Toggle clicked: " + helpersSettings.soundSettings.musicOn);
                }
            }
        }

        public void MusicSliderValueChanged(float value) {
            if (hasInit) {
                if (settings.debugOn) {
                    Debug.Log("Set music volume value: " + value);
                }
                // update volume settings values
                helpersSettings.soundSettings.musicVolume = value;
                // Ambient volume follows the music slider, so a single slider controls both
                // sources.
                helpersSettings.soundSettings.ambientVolume = value;
                // update audios
                audioManager.SetVolume(audioManager.musicSource, audioManager.soundSettings.musicVolume);
                audioManager.SetVolume(audioManager.ambientSource, audioManager.soundSettings.ambientVolume);
            }
        }

        public void SfxSliderValueChanged(float value) {
            if (hasInit) {
                if (settings.debugOn) {
                    Debug.Log("Set sfx volume value: " + value);
                }
                // update volume settings values
                helpersSettings.soundSettings.effectsVolume = value;
                // UI volume follows the effects slider, so a single slider controls both the
                // effect and UI sources.
                helpersSettings.soundSettings.uiVolume = value;
                // update audios
                audioManager.SetVolume(audioManager.effectSource, audioManager.soundSettings.effectsVolume);
                audioManager.SetVolume(audioManager.uiSource, audioManager.soundSettings.uiVolume);
            }
        }

        #endregion EVENTS
    }
}
