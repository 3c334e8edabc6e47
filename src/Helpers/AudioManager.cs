/*
 * Plays music, ambience, sound effects and UI sounds through four AudioSource slots, driven by the
 * injected SoundSettings, DataManager and StateManager. Construct stores the dependencies and
 * pushes the configured volumes onto the sources. Start then loads the AudioClips in the sounds
 * resource folder and can start music. Each frame Update pauses or resumes sources to follow the
 * game state. The public play methods check the on/off flags before handing clips to PlayOneShot,
 * either directly or after a delay coroutine. Fades run as coroutines that share fadeVolume, so a
 * fade-in returns to the level recorded by the most recent fade-out.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// HideInInspector keeps this out of the inspector; Construct replaces this instance with
        /// the injected one.
        /// </summary>
        [HideInInspector] public SoundSettings soundSettings = new SoundSettings();

		public AudioSource effectSource;
		public AudioSource musicSource;
        public AudioSource ambientSource;
        public AudioSource uiSource;

        /// <summary>
        /// Filled in Start from the sounds resource folder and searched by clip name in
        /// PlayEffectClipFromResources.
        /// </summary>
        private List<AudioClip> resourceSounds;
        private DataManager dataManager;
        private StateManager stateManager;

        /// <summary>
        /// Volume a source had when the latest fade-out began; FadeInAudio climbs back to it. It
        /// starts at 0, so a fade-in with no earlier fade-out ends its loop at once.
        /// </summary>
        private float fadeVolume;

        [Inject]
        public void Construct (DataManager dataManager, SoundSettings soundSettings, StateManager stateManager) {
            
            this.dataManager = dataManager;
            this.soundSettings = soundSettings;
            this.stateManager = stateManager;

            // Volumes are set from the injected settings as soon as they arrive; SetVolume skips
            // any source that is null.
            InitVolumes();
        }

        private void Start () {

            // Loads the clips only while the list is unset. Start needs dataManager, so it relies
            // on Construct having run first.
            if (resourceSounds == null) {
                resourceSounds = Resources.LoadAll<AudioClip>(dataManager.ReturnFolderPath(PathFolderType.sounds)).ToList();

                if (soundSettings.autoStartMusic) {
                    // PlayMusic plays whatever clip musicSource already holds, restarting it from
                    // the beginning.
                    PlayMusic();
                }
            }
        }

        private void InitVolumes () {

            SetVolume(musicSource, soundSettings.musicVolume);
            SetVolume(effectSource, soundSettings.effectsVolume);
            SetVolume(ambientSource, soundSettings.ambientVolume);
            SetVolume(uiSource, soundSettings.uiVolume);
        }

        private void Update () {

            // Until injection sets stateManager, the state sync is skipped entirely.
            if (stateManager == null) {
                return;
            }

            if (stateManager.Paused()){

                // Effects and ambience follow effectsOn, and music follows musicOn. A source whose
                // flag is off is left alone in both branches, so sounds switched off in settings
                // are not touched here.
                if (soundSettings.effectsOn) {

                    if (effectSource.isPlaying) {
                        effectSource.Pause();
                    }
                    if (ambientSource.isPlaying) {
                        ambientSource.Pause();
                    }
                }
                if (soundSettings.musicOn && musicSource.isPlaying) {
                    musicSource.Pause();
                }
            }
            else if (stateManager.InGame()) {

                if (soundSettings.effectsOn) {

                    // This runs on every in-game frame, so any effect or ambient source that is
                    // not playing gets UnPause each time.
                    if (!effectSource.isPlaying) {
                        effectSource.UnPause();
                    }
                    if (!ambientSource.isPlaying) {
                        ambientSource.UnPause();
                    }
                }
                // Music resumes only once a clip has been assigned to the source.
                if (soundSettings.musicOn && musicSource.clip != null && !musicSource.isPlaying) {
                    musicSource.UnPause();
                }
            }
        }

        public void SelectAndStartMusic (bool randomClip, string clipName = null) {

            if (soundSettings.musicClips.Any()) {
                // randomClip picks any entry of musicClips. Otherwise a null clipName takes the
                // first entry, and a given name is looked up, which yields null with a warning
                // when it is absent.
                musicSource.clip = randomClip ? soundSettings.ReturnRandomClip(soundSettings.musicClips.Select(item => item.clip).ToList()) : clipName == null ? soundSettings.musicClips.First().clip : soundSettings.ReturnMusicClip(clipName);
                PlayMusic();
                // The clip is started from zero and then paused straight away when music is off,
                // so it waits at the start for a later unpause.
                PauseMusic(!soundSettings.musicOn);
            }
        }

        public void PlayMusic () {

            if (musicSource != null && musicSource.enabled) {
                // Stop and resetting time make this a restart from the beginning rather than a
                // resume.
                musicSource.Stop();
                musicSource.time = 0.0f;
                musicSource.Play();
            }
        }

        public void PauseMusic (bool enable) {

            if (musicSource == null) {
                return;
            }

            if (enable) {
                musicSource.Pause();
            }
            else {
                musicSource.UnPause();
            }
        }

        public void SelectAndStartAmbient (bool randomClip, string clipName = null) {

            if (soundSettings.ambientClips.Any()) {
                // Without randomClip the name is always looked up, so a null or unknown name
                // leaves the source with a null clip.
                ambientSource.clip = randomClip ? soundSettings.ReturnRandomClip(soundSettings.ambientClips.Select(item => item.clip).ToList()) : soundSettings.ReturnAmbientClip(clipName);
                PlayAmbient();
                // Same start-then-pause pattern as music, but driven by effectsOn.
                PauseAmbience(!soundSettings.effectsOn);
            }
        }

        public void PlayAmbient () {

            if (ambientSource != null && ambientSource.enabled) {
                ambientSource.Stop();
                ambientSource.time = 0.0f;
                ambientSource.Play();
            }
        }

        public void PauseAmbience (bool enable) {

            // Resuming is refused while effects are off; pausing is always allowed.
            if ((!enable && !soundSettings.effectsOn) || ambientSource == null) {
                return;
            }

            if (enable) {
                ambientSource.Pause();
            }
            else {
                ambientSource.UnPause();
            }
        }

        public void PlayEffectClipFromResources (float delay, string fileName) {

            if (effectSource != null && effectSource.enabled && soundSettings.effectsOn) {

                // Takes the first loaded clip whose asset name equals fileName exactly.
                var sound = resourceSounds.FirstOrDefault(s => s.name == fileName);

                if (sound != null) {

                    // Delays of 0.001 seconds or less play at once without starting a coroutine.
                    if (delay > 0.001f) {
                        StartCoroutine(PlayAudioClipDelayedSeq(delay, sound, effectSource));
                    }
                    else {
                        PlayAudioClip(sound, effectSource);
                    }
                }
                else {
                    Debug.LogWarning("Resource sound " + fileName + " not exists");
                }
            }
        }

        public void PlayEffectClip (float delay, string description, bool resetVolume = true) {

            if (effectSource != null && effectSource.enabled && soundSettings.effectsOn) {

                // effectClips only holds ClipSet objects, so the cast turns the Info result back
                // into its ClipSet; a missing description gives null.
                ClipSet item = (ClipSet)soundSettings.ReturnEffectClip(description);

                if (item != null) {

                    if (resetVolume) {
                        SetVolume(effectSource, soundSettings.effectsVolume);
                    }

                    if (delay > 0.001f) {
                        StartCoroutine(PlayAudioClipDelayedSeq(delay, item.clip, effectSource));
                    }
                    else {
                        PlayAudioClip(item.clip, effectSource);
                    }
                }
                else {
                    Debug.LogWarning("AudioClip " + description + " missing from SoundSettings");
                }
            }
        }

        public void PlayUIClip (AudioClip audioClip, bool resetVolume = false) {

            // UI sounds share the effectsOn switch but skip the enabled check made here for
            // effects; PlayAudioClip still ignores a null or disabled uiSource.
            if (soundSettings.effectsOn) {

                if (resetVolume) {
                    SetVolume(uiSource, soundSettings.uiVolume);
                }
                PlayAudioClip(audioClip, uiSource);
            }
        }

        public void PlayEffectImmediately (AudioClip clip, bool resetVolume = false) {

            if (effectSource != null && clip != null && effectSource.enabled && soundSettings.effectsOn) {

                if (resetVolume) {
                    SetVolume(effectSource, soundSettings.effectsVolume);
                }
                PlayAudioClip(clip, effectSource);
            }
        }

        public void PlayEffectDelayed (float delay, AudioClip clip) {

            if (effectSource != null && clip != null && effectSource.enabled && soundSettings.effectsOn) {
                // There is no small-delay shortcut here: every call starts a coroutine.
                StartCoroutine(PlayAudioClipDelayedSeq(delay, clip, effectSource));
            }
        }

        private IEnumerator PlayAudioClipDelayedSeq (float delay, AudioClip clip, AudioSource audioSource) {

            // The on/off flags were checked by the caller before the wait and are not rechecked
            // after it.
            yield return new WaitForSeconds(delay);
            PlayAudioClip(clip, audioSource);
        }

        private void PlayAudioClip (AudioClip clip, AudioSource audioSource) {

            if (audioSource != null && clip != null && audioSource.enabled) {
                // PlayOneShot leaves audioSource.clip untouched and lets several clips overlap on
                // one source.
                audioSource.PlayOneShot(clip);
            }
        }

        public void FadeSource (float delay, float step, AudioSource source, Fade fade, AudioControl audioControl) {

            if (source == null) {
                return;
            }

            // An AudioSource on an inactive GameObject does not play, so the object is activated
            // before the fade starts.
            if (!source.gameObject.activeSelf) {
                source.gameObject.SetActive(true);
            }

            // Only Fade.Out fades out; every other Fade value runs the fade-in.
            StartCoroutine(fade == Fade.Out ? FadeOutAudio(delay, step, source, audioControl) : FadeInAudio(delay, step, source, audioControl));
        }

        private IEnumerator FadeOutAudio (float delay, float step, AudioSource source, AudioControl audioControl) {
            
            yield return new WaitForSeconds(delay);

            if (source == null) {
                yield break;
            }

            // Records the starting level, which a later FadeInAudio on any source will use as its
            // target.
            fadeVolume = source.volume;

            // Example with step 2 at 60 frames per second: t is about 0.033, so a volume of 1.0
            // moves toward -0.1 and ends the frame near 0.963. Aiming past zero lets the clamped
            // volume land on 0 and end the loop. The volume holds still while the game is paused
            // or stateManager is unset.
            while (source.volume > 0) {

                if (stateManager != null && !stateManager.Paused() && source != null) {
                    source.volume = Mathf.Lerp(source.volume, -0.1f, Time.deltaTime * step);
                }
                yield return null;
            }

            // Any other AudioControl value leaves the source playing at volume 0.
            if (audioControl == AudioControl.Stop) {
                source.Stop();
            }
            else if (audioControl == AudioControl.Pause){
                source.Pause();
            }
        }
        
        private IEnumerator FadeInAudio (float delay, float step, AudioSource source, AudioControl audioControl) {
            
            yield return new WaitForSeconds(delay);

            if (source == null) {
                yield break;
            }

            if (audioControl == AudioControl.Play) {
                source.Play();
            }
            else if (audioControl == AudioControl.Unpause) {
                source.UnPause();
            }

            // The Lerp aims 0.1 above fadeVolume, so the loop ends on the frame the volume passes
            // it, possibly a little above the recorded level.
            while (source.volume < fadeVolume) {

                if (stateManager != null && !stateManager.Paused() && source != null) {
                    source.volume = Mathf.Lerp(source.volume, fadeVolume + 0.1f, Time.deltaTime * step);
                }
                yield return null;
            }
        }

        public void SetVolume (AudioSource source, float volume) {

            if (source != null) {
                source.volume = volume;
            }
        }

        public bool IsMusicPlaying (string clipName) {

            AudioClip clip = soundSettings.ReturnMusicClip(clipName);
            
            if (clip == null) {
                Debug.LogWarning("Missing Music clip: " + clipName);
                return false;
            }
            // Matches by clip asset name, so a different clip with the same name also counts as
            // playing.
            return musicSource.isPlaying && clip.name == musicSource.clip.name;
        }

        public bool IsAmbientPlaying (string clipName) {

            AudioClip clip = soundSettings.ReturnAmbientClip(clipName);
            
            if (clip == null) {
                Debug.LogWarning("Missing Ambient clip: " + clipName);
                return false;
            }
            return ambientSource.isPlaying && clip.name == ambientSource.clip.name;
        }
    }
}
