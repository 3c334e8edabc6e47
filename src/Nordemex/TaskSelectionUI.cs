/*
 * Room-style task picker for one unit: OpenTaskSelectionUI stores the unit and its saved progress,
 * finds the unit's RoomSet by unit id, and fills the title, background and pre-placed RoomItems
 * with settings, progress status and position. Clicking a room item either opens a confirm panel
 * for its external link or hands the item's saved task data to PlayManager and plays the task. A
 * task with no content can be marked completed with a fixed score when settings allow. Construct
 * runs on injection and collects the RoomItems from roomItemParent before binding them to this UI.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Template.Client;
using Template.Helpers;

namespace Template.Nordemex
{
    /*
     * manages a general task Selection UI
     */
    public class TaskSelectionUI : MonoBehaviour
    {
        [System.Serializable]
        public class Settings
        {
            public bool debugOn;
            /// <summary>
            /// When set, choosing a task with no content records it as completed with
            /// emptyTaskScore instead of only logging a warning.
            /// </summary>
            public bool completeEmptyTasks;
            public int emptyTaskScore;

            /// <summary>
            /// Searched by unit id; with duplicates the first entry wins, and an unknown id gives
            /// null.
            /// </summary>
            public List<RoomSet> roomSets = new List<RoomSet>();

            public RoomSet ReturnRoomSetByUnitId(int unitId)
            {
                return roomSets.FirstOrDefault(item => item.unitId == unitId);
            }
        }

        [Header("Setup")]
        public TMPro.TextMeshProUGUI titleTxt;
        public Image backgroundImage;
        public Transform roomItemParent;
        public GameObject urlPanel;
        
        [HideInInspector]
        public Unit currentUnit;
        public NodeProgress currentUnitSavedData;
        public RoomSet currentRoomSet;
        [HideInInspector]
        public ContentManager contentManager;
        
        /// <summary>
        /// Remembered at click time so the link confirm button knows which link to open; cleared
        /// each time the panel opens.
        /// </summary>
        private RoomItem selectedItem;

        //Zenject
        private MenuManager menuManager;
        private Localization localization;
        private SceneStateManager sceneStateManager;
        private TaskManager taskManager;
        private PlayManager playManager;
        private LoginManager loginManager;
        
        [Header("Runtime")]
        public List<RoomItem> roomItems = new List<RoomItem>();

        [Header("Settings")]
        public Settings settings = new Settings();

        [Inject]
        public void Construct(Settings settings, ContentManager contentManager, MenuManager menuManager, Localization localization, SceneStateManager sceneStateManager, TaskManager taskManager, PlayManager playManager, LoginManager loginManager)
        {
            this.settings = settings;
            this.contentManager = contentManager;
            this.menuManager = menuManager;
            this.localization = localization;
            this.sceneStateManager = sceneStateManager;
            this.taskManager = taskManager;
            this.playManager = playManager;
            this.loginManager = loginManager;

            // Room items are collected and bound once here, on injection, not on every open.
            Init();
        }

        //open Panel
        public void OpenTaskSelectionUI(Unit unit, NodeProgress unitSavedData)
        {
            currentUnit = unit;
            currentUnitSavedData = unitSavedData;

            selectedItem = null;
            ShowUrlPanel(false);

            //update roomSet
            currentRoomSet = settings.ReturnRoomSetByUnitId(currentUnit.settings.unitId);

            UpdateTitle();
            UpdateBackgroundImage();
            UpdateRoomItems();

            ShowPanel(true);
        }

        private void UpdateTitle()
        {
            titleTxt.UpdateText(currentUnit.unitTxt.text);
        }

        private void UpdateBackgroundImage()
        {
            backgroundImage.UpdateSprite(currentRoomSet.backgroundSprite);
        }

        //update all RoomItems
        public void UpdateRoomItems()
        {
            // Room items pair with task ids by index, so item i shows taskIds[i]; e.g. five task
            // ids against four items updates nothing and only logs a warning.
            if(currentUnit.settings.taskIds.Count == roomItems.Count)
            {
                for (int i = 0; i < roomItems.Count; i++)
                {
                    var roomItemSet = currentRoomSet.ReturnRoomItemSet(currentUnit.settings.taskIds[i]);
                    roomItems[i].UpdateSettings(roomItemSet);

                    // Progress is looked up with the task id of the set just applied, so
                    // UpdateSettings must run before this line.
                    LessonProgress lessonProgress = currentUnitSavedData.ReturnLessonById(roomItems[i].settings.roomItemSet.taskId);
                    roomItems[i].UpdateStatus(lessonProgress);

                    roomItems[i].UpdatePosition(roomItemSet.positionX, roomItemSet.positionY);
                }
            }
            else
            {
                Debug.LogWarning("UnitId: " + currentUnit.settings.unitId + " - Room item count mismath");
            }
        }

        #region UI    

        //room item clicked
        public void TaskButtonClicked(RoomItem roomItem)
        {
            if (settings.debugOn)
            {
                Debug.Log("Clicked taskId: " + roomItem.settings.roomItemSet.taskId);
            }

            taskManager.PlayClickSfx();

            // Stored before the branch so ConfirmUrlCallButtonClicked can read the link later.
            selectedItem = roomItem;

            //ceck if the task is a redirect
            if (!Tools.IsNullOrEmpty(roomItem.settings.roomItemSet.externalUrl))
            {
                ShowUrlPanel(true);
            }
            else
            {
                // Set before PlayTask, which may start the task or complete it at once.
                playManager.currentTaskSavedData = roomItem.settings.taskSaveData;

                //find the selected lesson (task) and play it
                PlayTask(roomItem.settings.taskSaveData.lessonId);
            }
        }

        //play task
        public void PlayTask(int taskId)
        {
            // A null result means the id has no content and takes the empty-task path.
            var item = contentManager.ReturnTaskByTaskId(taskId);

            if(item != null)
            {
                // The task is started through the scene state event; the found item only serves as
                // a presence check.
                sceneStateManager.PlayerEvents("PlaySelectedTask");
            }
            else
            {
                //Empty Task handling 
                Debug.LogWarning("Task empty.");

                // Without completeEmptyTasks an empty task only logs the warning and nothing else
                // changes.
                if (settings.completeEmptyTasks)
                {
                    if(settings.debugOn)
                    {
                        Debug.LogWarning("Task Completed manually");
                    }

                    // Score and status are written through LoginManager under the unit id of the
                    // open unit.
                    UpdateTaskManually(currentUnit.settings.unitId, taskId, settings.emptyTaskScore, UnitStatus.completed);

                    // The task is then reported as finished through PlayManager, as if it had been
                    // played.
                    playManager.TaskCompleted(true);
                }
            }
        }

        //update task
        private void UpdateTaskManually(int unitId, int taskId, int score, UnitStatus newTaskStatus)
        {
            //update lessons save data
            loginManager.UpdateUserDataLevels(unitId, taskId, score, newTaskStatus, false);

            //update Score
            loginManager.UpdateScore(false);
        }

        //close Panel button
        public void ClosePanelButtonClicked()
        {
            menuManager.PlayDefaultUIButtonSound();

            ShowPanel(false);
        }
        
        public void ShowPanel(bool enable)
        {
            gameObject.SetActive(enable);
        }

        #endregion

        #region Init

        //inits
        void Init()
        {
            InitReferences();
            InitRoomItems();
        }

        void InitReferences()
        {
            // Items assigned in the Inspector take priority; the children of roomItemParent are
            // collected only when the list is empty.
            if (!roomItems.Any())
            {
                roomItems = roomItemParent.ReturnChildListMonoBehaviour<RoomItem>();
            }
        }

        //inits all the RoomItems
        public void InitRoomItems()
        {
            foreach (var item in roomItems)
            {
                // Null slots in the list are skipped.
                if (item != null)
                {
                    item.Init(this);
                }
            }
        }

        #endregion

        #region Redirect 

        public void ConfirmUrlCallButtonClicked()
        {
            taskManager.PlayClickSfx();

            ShowUrlPanel(false);

            //start URL call
            if (selectedItem != null)
            {
                if (settings.debugOn)
                {
                    Debug.Log("Open URL: " + selectedItem.settings.roomItemSet.externalUrl);
                }
                
                // Application.OpenURL hands the link to the platform, such as the default browser.
                Application.OpenURL(selectedItem.settings.roomItemSet.externalUrl);
            }
        }

        public void CancelUrlCallButtonClicked()
        {
            taskManager.PlayClickSfx();

            ShowUrlPanel(false);
        }

        public void ShowUrlPanel(bool enable)
        {
            // The link panel is optional; without it, redirect clicks show no prompt.
            if (urlPanel != null)
            {
                urlPanel.gameObject.SetActive(enable);
            }
        }

        #endregion
    }
}
