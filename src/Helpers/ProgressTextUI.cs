/*
 * Builds up repeating text, such as a row of dots, for as long as active is set. Every cooldown
 * seconds it appends repeatTxt, and once the repeat count is exceeded it clears the text and
 * starts a new cycle. Enabling the component resets the text, the counters and active.
 */
using TMPro;
using UnityEngine;

namespace Template.Helpers
{
    public class ProgressTextUI : MonoBehaviour
    {
        public TextMeshProUGUI progressTxt;
        public Settings settings = new Settings();
        public bool active;
        float cooldownCounter;
        int repeatCounter;

        private void OnEnable()
        {
            progressTxt.text = string.Empty;
            active = settings.startActive;
            cooldownCounter = 0;
            repeatCounter = 0;
        }

        void Update()
        {
            if (gameObject.activeInHierarchy && gameObject.activeSelf && active)
            {
                cooldownCounter += Time.deltaTime;
                // The check is strictly greater, so a tick happens only after more than cooldown
                // seconds have built up. A cooldown of 0 ticks every frame.
                if (cooldownCounter > settings.cooldown)
                {
                    repeatCounter++;
                    // Example with repeats 3 and repeatTxt ".": the text goes ".", "..", "...". On
                    // the fourth tick it is cleared, the counter goes to 0 and one "." is
                    // appended. Later cycles therefore reach repeats + 1 copies ("....") before
                    // clearing again.
                    if (repeatCounter > settings.repeats)
                    {
                        progressTxt.text = string.Empty;
                        repeatCounter = 0;
                    }
                    progressTxt.text += settings.repeatTxt;
                    cooldownCounter = 0;
                }
            }
        }

        [System.Serializable]
        public class Settings
        {
            public bool debugOn;
            public bool startActive;
            public string repeatTxt;
            public float cooldown;
            public int repeats;
        }
    }
}
