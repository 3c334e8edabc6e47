/*
 * Switches a target object on once it has stayed inactive for activationTime seconds after this
 * component was enabled; re-enabling restarts the countdown.
 */
using UnityEngine;

namespace Template.Helpers
{
    public class DelayedGameObjectActivation : MonoBehaviour
    {
        public GameObject target;
        public float activationTime;

        private float timeCounter;

        private bool hasTriggered;

        private void OnEnable()
        {
            hasTriggered = false;
            timeCounter = 0;
        }

        // Automatically activates the target gameObject after a set amount of time
        private void Update()
        {
            // Time adds up only while target is inactive, so activating it elsewhere pauses the
            // count.
            if (!hasTriggered && target != null && !target.activeSelf)
            {
                timeCounter += Time.deltaTime;

                if (timeCounter >= activationTime)
                {
                    target.SetActive(true);
                    hasTriggered = true;
                }
            }
        }
    }
}
