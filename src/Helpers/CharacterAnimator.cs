/*
 * Fires Animator triggers from a queue of events, and Update acts only while the injected
 * StateManager's game state is listed in settings. Each frame it reads the clip playing on layer
 * 0. When that is the idle clip, it dequeues and fires the next event; if the queue is empty and
 * idle animations are on, it counts idle time and enqueues a weighted-random idle trigger after a
 * random cooldown. PlayTriggerAnimationEvent discards the queue and fires at once. Every firing
 * goes through CheckTriggerRepeat, which spends one repeat per call.
 */
using System.Collections.Generic;
using System.Linq;
using Zenject;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Template.Helpers
{
    public class CharacterAnimator : MonoBehaviour
    {
        public Queue<TriggerAnimationEvent> animationEvents = new Queue<TriggerAnimationEvent>();
        public Animator animator;
        public Settings settings = new Settings();
        /// <summary>
        /// When true, animator.speed is reset to baseSpeed on every active frame, so edits to
        /// baseSpeed apply live and speed set elsewhere is overwritten.
        /// </summary>
        public bool liveUpdateSettings;

        public TriggerAnimationEvent currentAnimationEvent;
        public string activeTrigger;

        float idleTimer;
        /// <summary>
        /// Starts at 0, so the first idle check enqueues an idle animation at once; later waits are
        /// drawn between minAnimationDelay and maxAnimationDelay.
        /// </summary>
        float idleCoolDown;

        // Construct
        StateManager stateManager;
        /// <summary>
        /// Zenject calls this to supply the StateManager that Update reads on every frame.
        /// </summary>
        [Inject]
        public void Construct(StateManager stateManager)
        {
            this.stateManager = stateManager;
        }

        [System.Serializable]
        public class Settings
        {
            public bool debugOn;
            public float baseSpeed;
            public string idleAnimationName;
            public List<GameState> activeGameStates;
            public bool useIdleAnimations;
            public float minAnimationDelay;
            public float maxAnimationDelay;
            public List<IdleAnimationEvent> idleAnimations;
            public Settings()
            {
                this.baseSpeed = 1;
                this.idleAnimationName = string.Empty;
                this.activeGameStates = new List<GameState> { GameState.inGame };
                this.idleAnimations = new List<IdleAnimationEvent>();
            }
        }

        [System.Serializable]
        public class IdleAnimationEvent
        {
            public string trigger;
            public int percentage;
        }

        private void Awake()
        {
            CheckReferences();
        }

        private void Update()
        {
            if (animator != null && settings.activeGameStates.Contains(stateManager.gameState))
            {
                CheckAnimatorSpeed();

                // Name of the first clip playing on layer 0; idleAnimationName is compared with
                // it, so that setting has to be a clip name, not a state or trigger name.
                activeTrigger = animator.GetCurrentAnimatorClipInfo(0)[0].clip.name;

                if (activeTrigger == settings.idleAnimationName)
                {
                    // Queued events come before idle animations, and neither starts while a
                    // non-idle clip plays, so events wait until the character is back at idle.
                    if (animationEvents.Any())
                    {
                        DequeueAnimation();
                    }
                    else if (settings.useIdleAnimations)
                    {
                        CheckIdleAnimations();
                    }
                }
            }
        }

        private void Start()
        {
            ClearAnimation();
        }

        public void ClearAnimation()
        {
            currentAnimationEvent = null;
            activeTrigger = string.Empty;
            idleTimer = 0;
        }

        private void CheckAnimatorSpeed()
        {
            if (liveUpdateSettings)
            {
                animator.speed = settings.baseSpeed;
            }
        }

        private void DequeueAnimation()
        {
            currentAnimationEvent = animationEvents.Dequeue();
            if (settings.debugOn)
                Debug.Log("Dequeue animation: " + currentAnimationEvent.trigger);
            CheckTriggerRepeat();
        }

        private void CheckIdleAnimations()
        {
            idleTimer += Time.deltaTime;

            if (idleTimer >= idleCoolDown)
            {
                AddIdleAnimation();
                // A new wait is drawn after each idle trigger is enqueued; with delays 3 and 6,
                // the next one comes 3 to 6 seconds of idle time later.
                idleCoolDown = UnityEngine.Random.Range(settings.minAnimationDelay, settings.maxAnimationDelay);
                idleTimer = 0;
            }
        }

        private void AddIdleAnimation()
        {
            // Weights are taken in list order, and RandomOptionPercentage throws unless there is
            // one per idle animation and they sum to 100.
            int[] percentageArray = settings.idleAnimations.Select(item => item.percentage).ToArray();

            IdleAnimationEvent idleAnimationEvent = settings.idleAnimations.RandomOptionPercentage(percentageArray);

            // Idle triggers are queued with one repeat, so each one fires once when dequeued.
            AddTriggerAnimationEvent(new TriggerAnimationEvent(idleAnimationEvent.trigger, 1));
        }

        public void AddTriggerAnimationEvent(TriggerAnimationEvent triggerAnimationEvent)
        {
            if (settings.debugOn)
                Debug.Log("Enqueue animation: " + triggerAnimationEvent.trigger);
            animationEvents.Enqueue(triggerAnimationEvent);
        }

        public void PlayTriggerAnimationEvent(TriggerAnimationEvent triggerAnimationEvent)
        {
            if (settings.debugOn)
                Debug.Log("Play animation: " + triggerAnimationEvent.trigger);
            // Clearing first means that events enqueued before this call no longer fire when the
            // character returns to idle.
            animationEvents.Clear();
            currentAnimationEvent = triggerAnimationEvent;
            CheckTriggerRepeat();
        }

        public void CheckTriggerRepeat()
        {
            if (currentAnimationEvent != null)
            {
                //Repeat check
                if (currentAnimationEvent.repeats-- > 0)
                {
                    SetAnimatorTrigger(currentAnimationEvent.trigger);
                }
                else
                {
                    ClearAnimation();
                }
            }
        }

        public void SetAnimatorTrigger(string parameter)
        {
            if (animator != null)
            {
                animator.SetTrigger(parameter);
                if (settings.debugOn)
                    Debug.Log("Set animator trigger: " + parameter);
            }
        }

        public void SetAnimatorBoolValue(string parameter, bool value)
        {
            if (animator != null)
            {
                animator.SetBool(parameter, value);
            }
        }

        public void SetAnimatorFloatValue(string parameter, float value)
        {
            if (animator != null)
            {
                animator.SetFloat(parameter, value);
            }
        }

        public void SetAnimatorIntegerValue(string parameter, int value)
        {
            if (animator != null)
            {
                animator.SetInteger(parameter, value);
            }
        }

        private void CheckReferences()
        {
            if (animator == null)
                animator = GetComponentInChildren<Animator>();
        }
    }

    /// <summary>
    /// Holds an Animator trigger parameter name and how many more times CheckTriggerRepeat may fire
    /// it.
    /// </summary>
    [System.Serializable]
    public class TriggerAnimationEvent
    {
        public string trigger;
        public int repeats;

        public TriggerAnimationEvent()
        {
        }

        public TriggerAnimationEvent(string trigger, int repeats)
        {
            this.trigger = trigger;
            this.repeats = repeats;
        }
    }
}
