/*
 * Opens and closes a panel by animating the fill amount of up to two images between zero and one,
 * optionally playing a sound and notifying another object when done. Toggle records the target
 * state, delay and callback name in shared fields, then runs one ToggleSeq coroutine that waits,
 * plays the open or close effect, and steps FillScroll each frame until IsOpen or IsClosed matches
 * the target. Filling only advances while the StateManager's current game state is in
 * settings.activeStates, so the animation pauses in other states. With liveUpdate set, Update
 * starts a Toggle once when the images disagree with settings.open.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Helpers {

    public class ScrollGUI : MonoBehaviour {

        [System.Serializable]
        public class Settings
        {
            public bool open;
            public float startDelay;
            public float openSpeed;
            public float closeSpeed;
            /// <summary>
            /// Game states during which filling advances; with an empty list the sequence waits
            /// without moving.
            /// </summary>
            public List<GameState> activeStates = new List<GameState> ();
            public string sfxOpen;
            public string sfxClose;
        }

        public Settings             settings = new Settings ();
        public Image                leftTopPanel;
        public Image                rightBottomPanel;
        public GameObject           reporter;
        public bool                 liveUpdate;
        private string              reporterFunc;
        private Coroutine           coroutine;
        private StateManager        stateManager;
        private AudioManager        audioManager;

        [Inject]
        public void Construct(StateManager stateManager, AudioManager audioManager)
        {
            this.stateManager = stateManager;
            this.audioManager = audioManager;
        }

        private void Update()
        {
            // liveUpdate is cleared before toggling, so this fires only once each time it is set;
            // with both images unset, IsOpen and IsClosed are both false and nothing happens.
            if (gameObject.activeInHierarchy && liveUpdate)
            {
                if (IsClosed() && settings.open || IsOpen() && !settings.open)
                {
                    liveUpdate = false;
                    this.Toggle(settings.startDelay, settings.open);
                }
            }
        }

        private void OnDisable()
        {
            // Deactivating the object stops a running ToggleSeq before it clears coroutine, so it
            // is cleared here for the next Toggle to start a fresh sequence. Disabling only this
            // component leaves the sequence running.
            if (!gameObject.activeInHierarchy)
            {
                coroutine = null;
            }
        }

        /// <summary>
        /// Assigns the bool value to settings.open and sets the image fill amount to one or zero.
        /// </summary>
        /// <param name="enable"></param>
        public void ToggleImmediate(bool enable)
        {
            // A running ToggleSeq is not stopped, but it reads the new settings.open, so it ends
            // at once when the images already match.
            settings.open = enable;
            SetScrollValue(enable ? 1f : 0f);
        }

        /// <summary>
        /// Assigns the passed-in arguments to corresponding settings params and toggles the gui elements' open/close state
        /// </summary>
        /// <param name="delay"></param>
        /// <param name="enable"></param>
        /// <param name="reporterFunc">String name of the function to perform on the reporter when toggling is finished. 
        /// The function's only param should be bool and it should be public. ex. public void ReportScrollToggle(bool isOpened)</param>
        public void Toggle(float delay, bool enable, string reporterFunc = null)
        {
            // These fields are written even while a sequence is running; that coroutine reads
            // settings.open each frame, so a new direction reverses it mid-animation and the
            // callback name is replaced, but the new delay is not used because its wait has
            // already passed.
            settings.open = enable;
            settings.startDelay = delay;
            this.reporterFunc = reporterFunc;

            if (coroutine == null)
            {
                coroutine = StartCoroutine("ToggleSeq");
            }
            else
            {
                Debug.Log("Scroll coroutine active, prev: " + settings.open + ", next: " + enable);
            }
        }

        private IEnumerator ToggleSeq()
        {
            yield return new WaitForSeconds(settings.startDelay);

            if((settings.open && !Tools.IsNullOrEmpty(settings.sfxOpen)) || (!settings.open && !Tools.IsNullOrEmpty(settings.sfxClose)))
            {
                audioManager.PlayEffectClip(0f, settings.open ? settings.sfxOpen : settings.sfxClose, true);
            }

            // The target is checked every frame rather than counted in steps, so duration follows
            // speed: with openSpeed 2 at 60 frames per second each frame adds about 0.033, and a
            // full open takes about half a second.
            while (gameObject.activeSelf &&
                  (settings.open && !IsOpen() || !settings.open && !IsClosed()))
            {
                if (settings.activeStates.Contains(stateManager.gameState))
                {
                    FillScroll(settings.open);
                }
                yield return null;
            }

            // Clearing coroutine last is what lets the next Toggle start a fresh sequence.
            ReportToggle();
            coroutine = null;
        }

        /// <summary>
        /// Fills the image amounts to the next valid value in small steps based on the enable bool value
        /// </summary>
        /// <param name="enable"></param>
        public void FillScroll(bool enable)
        {
            // Unity clamps Image.fillAmount to the range zero to one, so a step that overshoots
            // stops at the end and IsOpen or IsClosed then becomes true.
            if (enable)
            {
                if (leftTopPanel != null)
                {
                    leftTopPanel.fillAmount += settings.openSpeed * Time.deltaTime;
                }
                if (rightBottomPanel)
                {
                    rightBottomPanel.fillAmount += settings.openSpeed * Time.deltaTime;
                }
            }
            else
            {
                if (leftTopPanel != null)
                {
                    leftTopPanel.fillAmount -= settings.closeSpeed * Time.deltaTime;
                }
                if (rightBottomPanel)
                {
                    rightBottomPanel.fillAmount -= settings.closeSpeed * Time.deltaTime;
                }
            }
        }

        /// <summary>
        /// Sets both images at once, with no animation or sound, and leaves settings.open
        /// unchanged.
        /// </summary>
        public void SetScrollValue(float value)
        {
            if (leftTopPanel != null)
            {
                leftTopPanel.fillAmount = value;
            }

            if (rightBottomPanel)
            {
                rightBottomPanel.fillAmount = value;
            }
        }

        /// <summary>
        /// With one image set, only that image decides; with none, both IsOpen and IsClosed return
        /// false.
        /// </summary>
        public bool IsOpen()
        {
            if (leftTopPanel != null && rightBottomPanel != null)
            {
                return leftTopPanel.fillAmount >= 1 && rightBottomPanel.fillAmount >= 1;
            }
            else if (leftTopPanel != null && rightBottomPanel == null)
            {
                return leftTopPanel.fillAmount >= 1;
            }
            else if (leftTopPanel == null && rightBottomPanel != null)
            {
                return rightBottomPanel.fillAmount >= 1;
            }

            return false;
        }

        public bool IsClosed()
        {
            if (leftTopPanel != null && rightBottomPanel != null)
            {
                return leftTopPanel.fillAmount <= 0 && rightBottomPanel.fillAmount <= 0;
            }
            else if (leftTopPanel != null && rightBottomPanel == null)
            {
                return leftTopPanel.fillAmount <= 0;
            }
            else if (leftTopPanel == null && rightBottomPanel != null)
            {
                return rightBottomPanel.fillAmount <= 0;
            }

            return false;
        }

        /// <summary>
        /// SendMessage calls the named method on the reporter object's components, passing whether
        /// the panel ended fully open; nothing is sent when either the reporter or the name is
        /// unset.
        /// </summary>
        private void ReportToggle()
        {
            if (reporter != null && reporterFunc != null)
            {
                reporter.SendMessage(reporterFunc, IsOpen());
            }
        }
    }
}
