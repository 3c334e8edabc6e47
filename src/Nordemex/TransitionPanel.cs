/*
 * Shows a transition panel with an optional background, player avatar and music track, then
 * reveals the OK button after a set delay. Init activates the panel and starts the TransitionSeq
 * coroutine. OkButtonClicked hides the panel, restores the music clip saved by CheckMusic when
 * playPrevMusic is set, and then runs the stored NextAction. BackButtonClicked hides the panel
 * without running the action or restoring music.
 */
using UnityEngine;
using UnityEngine.UI;
using Template.Helpers;
using Zenject;

namespace Template.Nordemex
{
    public class TransitionPanel : MonoBehaviour
    {
        [System.Serializable]
        public class Settings
        {
            public bool debugOn;
            public string clickSfx;
            public float defaultStartDelay;
            public float defaultEndDelay;
        }
        /// <summary>
        /// debugOn gates the click logs, clickSfx names the sound played on OK, and
        /// defaultStartDelay is the wait before the buttons appear.
        /// </summary>
        public Settings settings = new Settings();
                
        public Image background;
        public Button okButton;
        public Button backButton;
        public DialogueItem playerDialogue;

        private NextAction nextAction;
        private bool playPrevMusic;
        /// <summary>
        /// Set only when CheckMusic gets a music name, so a later Init without one keeps the clip
        /// saved by an earlier call.
        /// </summary>
        private AudioClip prevMusic;
        /// <summary>
        /// Kept so that TransitionSeq can apply the back button choice again once the delay ends.
        /// </summary>
        private bool showBackButton;
        private AudioManager audioManager;
        private Localization localization;
        private AvatarManager avatarManager;

        [Inject]
        public void Construct(AudioManager audioManager, Localization localization, AvatarManager avatarManager)   
        {
            this.audioManager = audioManager;
            this.localization = localization;
            this.avatarManager = avatarManager;
        }

        public void Clear()
        {
            ShowOkButton(false);
            ShowBackButton(false);
        }

        public void Init(Sprite background = null, NextAction nextAction = null, bool showPlayerDialogue = false, string musicClipName = null, bool showBackButton = false, bool playPrevMusic = true)
        {
            UpdateBackground(background);
            SetNextAction(nextAction);
            this.playPrevMusic = playPrevMusic;
            CheckMusic(musicClipName);
            this.showBackButton = showBackButton;
            if (showPlayerDialogue) UpdatePlayerDialogue(avatarManager.ReturnCurrentAvatarSprite());
            // The panel must be active before StartCoroutine, because Unity cannot start a
            // coroutine on an inactive GameObject.
            ShowPanel(true);
            if(showBackButton) ShowBackButton(true);
            // Started by name so that BackButtonClicked can stop it with the matching string
            // overload.
            StartCoroutine("TransitionSeq");
        }

        public void UpdateBackground(Sprite sprite)
        {
            // A null sprite hides the Image instead of showing an empty one.
            background.enabled = sprite != null;
            Tools.UpdateSprite(background, sprite);
        }

        public void SetNextAction(NextAction nextAction)
        {
            this.nextAction = nextAction;   
        }

        public void CheckMusic(string musicClipName)
        {
            if (!Tools.IsNullOrEmpty(musicClipName))
            {
                // The current clip is saved even when music is off; in that case the new track is
                // simply not started.
                prevMusic = audioManager.musicSource.clip;
                if(audioManager.soundSettings.musicOn) audioManager.SelectAndStartMusic(false,  musicClipName);
            }
        }

        public void UpdatePlayerDialogue(Sprite sprite)
        {
            if (playerDialogue != null) playerDialogue.UpdateAvatarImage(sprite);
        }

        System.Collections.IEnumerator TransitionSeq()
        {
            yield return new WaitForSeconds(settings.defaultStartDelay);
            ShowOkButton(true);
            ShowBackButton(showBackButton);
        }

        public void BackButtonClicked()
        {
            if (settings.debugOn) Debug.Log("Back from transition");
            // With the delayed reveal stopped, the OK button stays hidden, and nextAction never
            // runs on this path.
            StopCoroutine("TransitionSeq");
            ShowBackButton(false);
            ShowPanel(false);
        }

        public void OkButtonClicked()
        {
            if (settings.debugOn) Debug.Log("Transition completed");
            audioManager.PlayEffectClip(0, settings.clickSfx, true);
            ShowOkButton(false);
            ShowPanel(false);
            if (playPrevMusic)
            {
                PlayPrevMusic();
            }
            // The action runs last, after the panel is hidden and the music is restored, so it
            // sees that final state.
            if (nextAction != null) nextAction.InvokeAction();
        }

        void PlayPrevMusic()
        {
            // Stays null if no Init call has ever swapped in a music track, and then nothing
            // changes here.
            if (prevMusic != null)
            {
                audioManager.musicSource.clip = prevMusic;
                // The clip is put back even when music is off, but it only plays when musicOn is
                // true.
                if (audioManager.soundSettings.musicOn) audioManager.musicSource.Play();
            }
        }

        public void ShowPanel(bool enable)
        {
            // Deactivating the GameObject also stops a pending TransitionSeq, since Unity halts
            // coroutines on inactive objects.
            gameObject.SetActive(enable);
        }

        public void ShowOkButton(bool enable)
        {
            if (okButton != null) okButton.gameObject.SetActive(enable);
        }

        public void ShowBackButton(bool enable)
        {
            if (backButton != null) backButton.gameObject.SetActive(enable);
        }
    }
}
