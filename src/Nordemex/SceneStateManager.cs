/*
 * Keeps one handler per scene state and forwards Zenject's tick calls, and every UI and game
 * event, to the handler of the current state. Changing state exits the old handler and clears its
 * arguments. It then looks up the new handler by the enum's integer value, hands it any arguments
 * queued by SendStateArguments, and enters it. Initialize starts the sequence with the init state.
 */
using System;
using System.Collections.Generic;
using Template.Client;
using Template.Client.Debugger;
using Template.Helpers;
using Zenject;

namespace Template.Nordemex {
    public class SceneStateManager : ITickable, IFixedTickable, IInitializable {

        public ISceneState currentStateHandler;
        private List<ISceneState> sceneStates;

        /// <summary>
        /// Arguments queued for the next state change. The field stays null until
        /// SendStateArguments or the first ChangeState sets it, so the init state entered from
        /// Initialize receives null.
        /// </summary>
        private List<object> arguments;

        [Serializable]
        public class Settings {
            public bool debugOn;
        }
        public Settings settings;

        private SceneStates currentState = SceneStates.none;
        /// <summary>
        /// Assigning the property runs a full ChangeState, even when the new value equals the
        /// current one.
        /// </summary>
        public SceneStates CurrentState {
            get {
                return currentState;
            }
            set {
                ChangeState(value);
            }
        }

        [Inject]
        public void Construct(Settings settings, SceneStateInit initScene, SceneStateLogin loginScene, SceneStateMenu menuScene, SceneStateLevelSelection levelSelectionScene, SceneStatePlay playScene, SceneStateOptions optionsScene, SceneStateResults resultsScene) {
            this.settings = settings;

            //order must follow scene states order: init, login, menu, levelSelection, play, options, results
            sceneStates = new List<ISceneState> { initScene, loginScene, menuScene, levelSelectionScene, playScene, optionsScene, resultsScene };
        }

        public void Initialize() {
            CurrentState = SceneStates.init;
        }

        /// <summary>
        /// Tick and FixedTick, like the event forwarders below, do nothing until a state has been
        /// entered.
        /// </summary>
        public void Tick() {
            if(currentStateHandler != null) {
                currentStateHandler.Update();
            }
        }

        public void FixedTick() {
            if(currentStateHandler != null) {
                currentStateHandler.FixedUpdate();
            }
        }

        public void StateExitAttempt(SceneStates newState) {
            if(currentStateHandler != null) {
                currentStateHandler.StateExitAttempt(newState);
            }
        }

        /// <summary>
        /// The old handler is exited and handed an empty list before the switch. The new handler is
        /// found by sceneStates[(int)newState], so enum values must match list positions. For
        /// example, after SendStateArguments([5]) while in menu, changing to play passes [menu, 5]
        /// to the play handler, and then the queue is emptied.
        /// </summary>
        public void ChangeState(SceneStates newState) {
            if(currentStateHandler != null) {
                if(settings.debugOn) {
                    Tools.DebugState(StateFlow.exit, "SceneState", currentState);
                }
                currentStateHandler.OnStateExit(newState);

                currentStateHandler.StateArguments(new List<object>()); //add empty list
            }
            currentState = newState;

            currentStateHandler = sceneStates[(int)newState];
            currentStateHandler.StateArguments(arguments);

            if(settings.debugOn) {
                Tools.DebugState(StateFlow.enter, "SceneState", currentState);
            }
            currentStateHandler.OnStateEnter();
            arguments = new List<object>();
        }

        public void GenericEvent(string description) {
            if(currentStateHandler != null) {
                currentStateHandler.GenericEvent(description);
            }
        }

        public void ButtonClicked(string description) {
            if(currentStateHandler != null) {
                currentStateHandler.ButtonClicked(description);
            }
        }

        public void ButtonClickedParameterString(string description) {
            if(currentStateHandler != null) {
                currentStateHandler.ButtonClickedString(description);
            }
        }

        public void ButtonClickedParameterInt(int parameter) {
            if(currentStateHandler != null) {
                currentStateHandler.ButtonClickedInt(parameter);
            }
        }

        public void InputFieldValueChanged(string description) {
            if(currentStateHandler != null) {
                currentStateHandler.InputFieldValueChanged(description);
            }
        }

        public void DropDownListItem(int index) {

        }

        public void PlayerEvents(string eventDescription, params object[] values) {
            if(currentStateHandler != null) {
                currentStateHandler.PlayerEvents(eventDescription, values);
            }
        }

        public void LetterButtonClicked(string txt) {
            if(currentStateHandler != null) {
                currentStateHandler.LetterButtonClicked(txt);
            }
        }

        public void ToggleChanged(bool value) {
            if(currentStateHandler != null) {
                currentStateHandler.ToggleChanged(value);
            }
        }

        /// <summary>
        /// The current state is stored first, as the previous state, so this must be called before
        /// the ChangeState it is meant for. A second call before that replaces the earlier queue.
        /// </summary>
        public void SendStateArguments(List<object> passArguments) {
            arguments = new List<object>();
            arguments.Add(CurrentState); //first state previousState
            arguments.AddRange(passArguments);
        }

        public void TimeUp() {
            if(currentStateHandler != null) {
                currentStateHandler.TimeUp();
            }
        }
    }
}
