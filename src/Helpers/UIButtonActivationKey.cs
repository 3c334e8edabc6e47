/*
 * Presses a UI button from the keyboard once per enable, after a set delay. OnEnable resets the
 * delay counter and the trigger flag. On each update or fixed-update tick, depending on
 * updateMethod, elapsed time is added, and once activationTime is reached the button's click
 * handlers run when any listed key is down.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Template.Helpers {
    public class UIButtonActivationKey : MonoBehaviour {

        public bool                     debugOn;
        public KeyCode[]                keyCodes;
        public Button                   button;

        public bool                     interactableOnEnable;
        public bool                     notInteractableAfterUse;
        public bool                     hasTriggered;
        public float                    activationTime;
        public UpdateMethod             updateMethod;

        private float                   timeCounter;

        void OnEnable()
        {
            if (button == null) { return; }

            timeCounter = 0f;
            hasTriggered = false;

            if (interactableOnEnable)
            {
                button.interactable = true;
            }
        }

        void Update()
        {
            if (updateMethod == UpdateMethod.update)
            {
                CheckButtonActivation();
            }
        }
        void FixedUpdate()
        {
            if (updateMethod == UpdateMethod.fixedUpdate)
            {
                CheckButtonActivation();
            }
        }

        void CheckButtonActivation()
        {
            if (button == null) { return; }

            // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the delay is counted
            // in seconds either way.
            timeCounter += Time.deltaTime;
            if(timeCounter < activationTime) { return; }
            // After the delay the button is made interactable on every tick until it is used, so
            // hasTriggered, not the interactable flag, is what prevents a second press, and
            // notInteractableAfterUse keeps it disabled after that press.
            if (!hasTriggered && !button.interactable)
            {
                button.interactable = true;
            }

            if (!hasTriggered && button.gameObject.activeSelf && button.interactable && 
                Tools.AnyKeyCodeDown(keyCodes, debugOn))
            {
                button.onClick.Invoke();
                hasTriggered = true;
                if (notInteractableAfterUse) { button.interactable = false; }
            }
        }
    }
}
