/*
 * Shows a floating pop-up: in Start it fades in and fixes a target point above where it spawned.
 * FixedUpdate then moves it toward that point, starts a fade-out near the end of its lifetime and
 * destroys it. Settings must be set through UpdateSettings before Start runs, because Start reads
 * distanceY and fadeDuration. Init fills the icon and text. Movement and timing only advance while
 * the object is active and the injected StateManager reports in-game, but the lifetime is measured
 * with Time.time, so time spent outside the game still counts toward it.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Helpers
{
    public class CollectiblePopUp : MonoBehaviour
    {
        public Image back, icon;
        public TextMeshProUGUI textMesh;
        public Settings settings;
        /// <summary>
        /// ready keeps FixedUpdate idle until Start has set targetPoint and startTime, and is
        /// cleared just before Destroy. fadeOut makes sure the fade-out is started only once.
        /// </summary>
        private bool ready, fadeOut;
        private float startTime;
        private Vector2 targetPoint;
        private StateManager stateManager;

        [Inject]
        public void Construct(StateManager stateManager)
        {
            this.stateManager = stateManager;
        }

        public void UpdateSettings(Settings settings)
        {
            this.settings = settings;
        }

        public void Init(string txt, Sprite sprite)
        {
            Tools.UpdateSprite(icon, sprite);
            Tools.UpdateText(textMesh, txt);
        }

        public void UpdatePanelColor(Color color)
        {
            if (back != null)
            {
                back.color = color;
            }
        }

        private void Start()
        {
            // The target is distanceY world units straight above the spawn position, so a spawn at
            // y = 1 with the default distanceY of 3 aims at y = 4.
            targetPoint = new Vector2(transform.position.x, transform.position.y + settings.distanceY);
            startTime = Time.time;
            ready = true;

            Fade(true, settings.fadeDuration);
        }

        private void FixedUpdate()
        {
            if (!ready)
            {
                return;
            }

            // A pop-up that is inactive or outside the game neither moves nor expires here. It is
            // destroyed on the first in-game step after its lifetime has passed.
            if (gameObject.activeSelf && stateManager.InGame())
            {
                if (Time.time < startTime + settings.floatDuration)
                {
                    KeepMoving();

                    // The fade-out begins fadeDuration before the lifetime ends. With the defaults
                    // (floatDuration 2, fadeDuration 0.5) it starts 1.5 s after Start, so it
                    // finishes just as the object is destroyed.
                    if (!fadeOut && Time.time > startTime + settings.floatDuration - settings.fadeDuration)
                    {
                        Fade(false, settings.fadeDuration);
                        fadeOut = true;
                    }
                }
                else
                {
                    ready = false;
                    Destroy(gameObject);
                }
            }
        }

        private void KeepMoving()
        {
            // MoveTowards never overshoots the target. Each fixed step covers at most deltaTime ×
            // floatSpeed, so the default speed of 1.5 over 2 s covers about 3 units, matching the
            // default distanceY.
            transform.position = Vector2.MoveTowards(transform.position, targetPoint, Time.deltaTime * settings.floatSpeed);
        }

        /// <summary>
        /// Sends the same target alpha (1 to fade in, 0 to fade out) and duration to each graphic
        /// that is assigned; unassigned graphics are skipped.
        /// </summary>
        public void Fade(bool fadeIn, float duration)
        {
            if (back != null)
            {
                back.CrossFadeAlphaFixed(fadeIn ? 1 : 0, duration, false);
            }
            if (icon != null)
            {
                icon.CrossFadeAlphaFixed(fadeIn ? 1 : 0, duration, false);
            }
            if (textMesh != null)
            {
                textMesh.CrossFadeAlphaFixed(fadeIn ? 1 : 0, duration, false);
            }
        }

        /// <summary>
        /// Zenject placeholder factory; PopUpManager calls Create on it to get injected instances.
        /// </summary>
        public class Factory : PlaceholderFactory<CollectiblePopUp>
        {

        }

        /// <summary>
        /// Per-pop-up tuning values in seconds and world units. prefix and suffix are not read in
        /// this class; PopUpManager uses them when building the text.
        /// </summary>
        [Serializable]
        public class Settings
        {
            public string prefix;
            public string suffix;
            public float distanceY = 3f, floatDuration = 2f, floatSpeed = 1.5f, fadeDuration = 0.5f;
        }
    }
}
