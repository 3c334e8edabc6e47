/*
 * While active, slides two arrow images sideways in mirrored motion on every physics step.
 * Mathf.PingPong turns scaled time into an offset that runs from 0 up to pingPongDistance and
 * back. The offset is applied to the left arrow's anchored x and, negated, to the right arrow's,
 * and both keep their y.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Template.Helpers
{
    public class ArrowsGUI : MonoBehaviour
    {
        public Settings settings = new Settings();

        public Image leftArrow;
        public Image rightArrow;
        public bool active;

        float startingPoint;
        float counter;

        [System.Serializable]
        public class Settings
        {
            public float pingPongSpeed;
            public float pingPongDistance;
        }

        private void Awake()
        {
            startingPoint = leftArrow.transform.localPosition.x;
        }

        public void Activate(bool enable)
        {
            this.active = enable;
        }

        private void FixedUpdate()
        {
            if (!this.active) { return; }
            // With speed 2 and distance 10, time 3 gives PingPong(6, 10) = 6, and time 7 gives
            // PingPong(14, 10) = 6 on the way back.
            leftArrow.rectTransform.anchoredPosition = new Vector2(Mathf.PingPong(Time.time * settings.pingPongSpeed, settings.pingPongDistance), leftArrow.rectTransform.anchoredPosition.y);
            rightArrow.rectTransform.anchoredPosition = new Vector2(-Mathf.PingPong(Time.time * settings.pingPongSpeed, settings.pingPongDistance), rightArrow.rectTransform.anchoredPosition.y);
        }
    }
}
