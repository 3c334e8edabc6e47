/*
 * Base class for scene states that routes UI events and server replies to subclass code and runs a
 * shared connect, ping and retry flow. Menu events go through abstract lookup methods that map a
 * description or number to a delegate, which is invoked only if one was found. Each server result
 * callback is an empty virtual method, so a state overrides just the replies it expects. Network
 * calls go through ConnectionAttempt, which remembers the call so NetStatusResult and both retry
 * buttons can run it again, while ReachedMaxAttempts counts attempts and logs the player out past
 * the configured limit.
 */
using System;
using System.Linq;
using Template;
using Template.Core;
using Template.Helpers;
using Template.Models;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Template.Client;

namespace Template.Nordemex
{
    public abstract class SceneStateAny : ISceneState, IReturnCommunication
    {
        //general settings
        protected List<object> arguments;

        //major scripts
        protected SceneStateManager sceneStateManager;
        protected MenuManager menuManager;
        protected MenuEvents menuEvents;
        protected StateManager stateManager;
        protected HelpersSettings helpersSettings;
        protected GameSettings gameSettings;
        protected bool debugOn;

        //client
        protected ClientManager clientManager;
        protected CommManager commManager;
        protected ProgressManager progressManager;
        #region delegates
        //general events
        protected delegate void MenuEvent();
        /// <summary>
        /// Holds the last looked-up delegate; each dispatch overwrites it before invoking.
        /// </summary>
        protected MenuEvent menuEvent;

        protected delegate void MenuEventString(string description);
        protected MenuEventString menuEventString;


        protected delegate void MenuEventInt(int index);
        protected MenuEventInt menuEventInt;

        #endregion

        /// <summary>
        /// A state returns null for descriptions it doesn't handle, and the dispatchers then do
        /// nothing.
        /// </summary>
        protected abstract MenuEvent ReturnMenuEventMethod(string description);
        protected abstract MenuEventString ReturnMenuEventStringMethod(string description);
        /// <summary>
        /// Maps an index to a parameterless event for IndexValueChanged, whereas
        /// ReturnMenuEventIntMethod yields a handler that receives the number.
        /// </summary>
        protected abstract MenuEvent ReturnMenuEventIndexMethod(int index);
        protected abstract MenuEventInt ReturnMenuEventIntMethod(int parameter);

        protected StateFlow stateFlow;
        /// <summary>
        /// The call being attempted, kept across the ping and retries so it can be run again.
        /// </summary>
        protected System.Action currentCallAction;
        protected ConnectingPanel connectingPanel;
        protected NetStatusPanel netStatusPanel;

        //scene management exit
        protected SceneStates nextState = SceneStates.none;
        //button manager
        protected List<Button> buttons;

        /// <summary>
        /// Compared against the selected server set's callAttempts by ReachedMaxAttempts.
        /// </summary>
        protected int callAttempts;

        #region Construct

        /// <summary>
        /// Private injection on the base class, so subclasses receive these services without their
        /// own Construct.
        /// </summary>
        [Zenject.Inject]
        private void Construct(
            MenuManager menuManager,
            MenuEvents menuEvents,
            SceneStateManager sceneStateManager,
            StateManager stateManager,
            GameSettings gameSettings,
            HelpersSettings helpersSettings,
            ClientManager clientManager,
            CommManager commManager,
            ProgressManager progressManager,
            ConnectingPanel connectingPanel,
            NetStatusPanel netStatusPanel)
        {
            this.menuManager = menuManager;
            this.menuEvents = menuEvents;
            this.sceneStateManager = sceneStateManager;
            this.stateManager = stateManager;
            this.gameSettings = gameSettings;
            this.helpersSettings = helpersSettings;
            this.clientManager = clientManager;
            this.commManager = commManager;
            this.progressManager = progressManager;
            this.connectingPanel = connectingPanel;
            this.netStatusPanel = netStatusPanel;
        }
        #endregion

        #region ISceneState implementation
        public virtual void Update()
        {
        }

        public virtual void FixedUpdate()
        {
        }

        public virtual void OnStateEnter()
        {
        }

        public virtual void StateExitAttempt(SceneStates newState)
        {
            // By default the exit is accepted and the state changes at once; overrides can delay
            // or refuse it.
            ChangeSceneState(newState);
        }

        public virtual void OnStateExit(SceneStates newState)
        {
        }

        public virtual void PlayerEvents(string eventDescription, params System.Object[] values)
        {

        }

        //MENU EVENTS
        public virtual void GenericEvent(string description)
        {
            menuEvent = ReturnMenuEventMethod(description);

            //null value...;)
            if (menuEvent != null)
                menuEvent();
        }

        public virtual void ButtonClicked(string description)
        {
            menuEvent = ReturnMenuEventMethod(description);

            //null value...;)
            if (menuEvent != null)
                menuEvent();
        }

        public virtual void ButtonClickedString(string parameter)
        {
            // The same string serves as both the lookup key and the argument passed to the
            // handler.
            menuEventString = ReturnMenuEventStringMethod(parameter);

            //null value...;)
            if (menuEventString != null)
                menuEventString(parameter);
        }

        public virtual void ButtonClickedInt(int parameter)
        {
            menuEventInt = ReturnMenuEventIntMethod(parameter);

            //null value...;)
            if (menuEventInt != null)
                menuEventInt(parameter);
        }

        public virtual void InputFieldValueChanged(string description)
        {
            menuEvent = ReturnMenuEventMethod(description);

            //null value...;)
            if (menuEvent != null)
                menuEvent();
        }

        public virtual void IndexValueChanged(int index)
        {
            menuEvent = ReturnMenuEventIndexMethod(index);

            //null value...;)
            if (menuEvent != null)
                menuEvent();
        }
        #endregion

        public void StateArguments(List<object> arguments)
        {
            // Stored as given; the list is not copied.
            this.arguments = arguments;
        }

        public virtual void ChangeSceneState(SceneStates sceneState)
        {
            sceneStateManager.ChangeState(sceneState);
        }
        public virtual void LetterButtonClicked(string txt)
        {

        }

        public virtual void ToggleChanged(bool value)
        {

        }

        public virtual void TimeUp()
        {

        }

        public virtual void SetButtonList(List<Button> buttonList)
        {
            // Copies the list so later changes to the caller's list don't alter the managed
            // buttons.
            buttons = buttonList.ToList();
        }

        public virtual void ActivateButtons(bool enable)
        {
            if (buttons != null)
            {
                foreach (var button in buttons)
                {
                    // Unity's == treats destroyed objects as null, so destroyed buttons are
                    // skipped as well.
                    if (button != null)
                        button.interactable = enable;
                }
            }
        }
        public virtual void ActivateButton(Button button, bool enable)
        {
            if (button != null)
                button.interactable = enable;
        }

        //client
        #region IReturnCommunication implementation
        public virtual void LoginUserResult(TokenInfo tokenInfo)
        {
        }

        public virtual void GetUserDetailsResult(UserDetails userDetails)
        {
        }

        public virtual void GetProgressDataResult(ProgressData progressData)
        {
        }

        public virtual void GetUserMetadataResult(UserMetadata userMetadata)
        {
        }

        public virtual void GetLevelDataResult(LevelData LevelData)
        {
        }

        public virtual void GetOrgSettingsResult(OrgSettings orgSettings)
        {
        }

        public virtual void PostReportResult(ReportResponse reportResponse)
        {

        }

        public virtual void GetLessonDataResult(Lesson lesson)
        {
        }

        public virtual void GetUserDataJson(UserDataJson userDataJson)
        {

        }

        public virtual void GetUserAvatarSettings(UserAvatarSettings userAvatarSettings)
        {

        }

        public virtual void GetUserClassCode(UserClassCode userClassCode)
        {

        }

        public virtual void GetLeaderboardDataResult(LeaderboardData leaderboardData)
        {

        }

        public virtual void StringJsonResult(string json)
        {
        }

        public void LoginOnline(bool success)
        {

        }

        // Network connection state

        public virtual void ConnectionAttempt(System.Action callAction)
        {
            // Turning the panel off before on makes Unity run its disable and enable callbacks
            // even when it was already showing.
            ShowConnectingPanel(false);
            ShowConnectingPanel(true);

            // Stored before the ping so NetStatusResult and the retry buttons can run the same
            // call. When the selected server set asks for a ping, NetStatus receives this state
            // and the call waits for NetStatusResult; otherwise it runs at once.
            currentCallAction = callAction;
            //ping and test network connection
            if (commManager.settings.ReturnSelectedServerSet().pingBeforeCalls)
                commManager.NetStatus(this);
            else
                currentCallAction();
        }

        public virtual void NetStatusResult(PingResult pingResult)
        {
            // On success the connecting panel stays up while the stored call runs; on failure the
            // net status panel offers retry or logout.
            if (pingResult.pingSuccess)
            {
                //do initial call            
                if (currentCallAction != null)
                    currentCallAction();
                else
                    Debug.LogWarning("Missing call action");
            }
            else
            {
                //hide connecting panel            
                ShowConnectingPanel(false);

                //show net status panel with retry button            
                ShowNetworkStatusPanel(true);
            }
        }

        public virtual void LogoutPlayer()
        {
            // The connecting panel is hidden before menuEvents logs the player out.
            ShowConnectingPanel(false);
            menuEvents.LogoutPlayer();
        }

        public virtual void LogoutNetworkButtonClicked()
        {
            //hide net status panel
            ShowNetworkStatusPanel(false);

            //logout user
            LogoutPlayer();
        }

        public virtual void RetryNetworkButtonClicked()
        {
            // Both retry buttons repeat the stored call through the whole flow, pinging again when
            // configured.
            ConnectionAttempt(currentCallAction);
        }

        public virtual void RetryCallButtonClicked()
        {
            ConnectionAttempt(currentCallAction);
        }

        public virtual void ShowConnectingPanel(bool enable)
        {
            connectingPanel.gameObject.SetActive(enable);
        }

        public virtual void ShowNetworkStatusPanel(bool enable)
        {
            // Showing the status panel also hides the connecting panel and re-enables its two
            // buttons; hiding it changes nothing else.
            netStatusPanel.Show(enable);
            if (enable)
            {
                //hide connecting panel
                ShowConnectingPanel(false);
                //enable retry and logout buttons
                netStatusPanel.retryNetworkButton.interactable = true;
                netStatusPanel.logoutNetworkButton.interactable = true;
            }
        }
        public virtual bool ReachedMaxAttempts()
        {
            // The pre-increment counts this attempt first. Example: with a limit of 3 the first
            // three calls return false and the fourth logs out and returns true. Nothing in this
            // class resets the counter.
            bool reachedMax = (++callAttempts > commManager.settings.ReturnSelectedServerSet().callAttempts);
            if (reachedMax)
            {
                Debug.LogWarning("Max attempts");
                LogoutPlayer();
            }
            return reachedMax;
        }

        #endregion
    }
}
