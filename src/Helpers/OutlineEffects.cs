/*
 * Makes a UI Outline's alpha rise and fall over time, between minAlpha and maxAlpha. It only runs
 * while active is set and the component is enabled. The outline is found in children on enable if
 * it is not assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Template.Helpers
{
    public class OutlineEffects : MonoBehaviour
    {
        public Outline outline;
        public bool active;
        public bool isOn;
        public Settings settings;

        public void OnEnable()
        {
            if (outline == null)
            {
                outline = GetComponentInChildren<Outline>();
            }

            // isOn follows the enable state: set here and cleared in OnDisable.
            isOn = true;
        }

        public void Update()
        {
            if (gameObject.activeSelf && active && isOn)
            {
                // Driven by absolute Time.time, so the pulse's phase depends on global time, not
                // on when it was enabled.
                UpdateOutlineAlpha(Time.time * settings.fadeSpeed);
            }
        }

        private void UpdateOutlineAlpha(float value)
        {
            // Example with minAlpha 0.2, maxAlpha 0.8 and fadeSpeed 1: PingPong runs from 0 to 0.6
            // and back, so alpha moves between 0.2 and 0.8. At t = 0.9 PingPong gives 0.3, so
            // alpha is 0.5. Only the base is clamped to 0..1; the range uses the raw values.
            float alpha = Mathf.Clamp(settings.minAlpha, 0, 1) + Mathf.PingPong(value, settings.maxAlpha - settings.minAlpha);
            if (outline != null)
            {
                outline.effectColor = new Color(outline.effectColor.r, outline.effectColor.g, outline.effectColor.b, alpha);
            }
        }

        public void OnDisable()
        {
            isOn = false;
        }

        [System.Serializable]
        public class Settings
        {
            public float fadeSpeed;
            public float minAlpha;
            public float maxAlpha;
        }
    }
}
