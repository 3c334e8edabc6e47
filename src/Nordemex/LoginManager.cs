/*
 * Keeps the list of local user names and the progress save of the active user, loading both
 * through SaveUtillity and building a fresh save from a JSON template when none exists.
 * LoadUserList must run before anything that reads userListData, and LoadActiveUserData or
 * ResetUserData should run before the Update methods, which otherwise log a warning and return.
 * The Update methods change fields of activeUserData in memory and write it only when their save
 * argument is true, except that UpdateUserDataLevels also saves when it marks the whole game
 * completed. UpdateUserDataLevels records one task result and cascades it: a finished unit gets
 * completed status and a bonus, a finished level unlocks the next one, and a finished game sets
 * the game status.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Template;
using Template.Helpers;
using Template.Client;
using Zenject;
using Newtonsoft.Json;

namespace Template.Nordemex
{
    public class LoginManager
    {
        /// <summary>
        /// Null until LoadUserList runs; every member that reads the user list relies on that call
        /// having happened first.
        /// </summary>
        UserListData userListData;
        /// <summary>
        /// Starts as an empty save so the field has an object before loading; LoadActiveUserData
        /// and ResetUserData replace the whole object.
        /// </summary>
        public UserSavedData activeUserData = new UserSavedData();
        /// <summary>
        /// Name source for ReturnActiveUserName when settings.useUserList is false; nothing in this
        /// class assigns it.
        /// </summary>
        public string activeUsername;
        /// <summary>
        /// Reloaded from disk by every LoadUserSaveTemplate call, so ResetUserData starts from the
        /// file's current contents.
        /// </summary>
        UserSavedData userSaveTemplate;
        [System.Serializable]
        public class Settings
        {
            public bool debugOn;
            /// <summary>
            /// When true the active name is read from userListData at activeUserIndex; when false
            /// it is read from activeUsername.
            /// </summary>
            public bool useUserList;
            /// <summary>
            /// Relative paths appended to the texts folder path; the Test path is chosen when
            /// useNewUserTestData is true.
            /// </summary>
            public string newUserSaveDataTemplatePath;
            public string newUserTestSaveDataTemplatePath;
        }

        /// <summary>
        /// Persisted as the userList save file: every known name plus the position of the selected
        /// one.
        /// </summary>
        [System.Serializable]
        public class UserListData
        {
            public List<string> users = new List<string>();
            /// <summary>
            /// Defaults to 0, so a freshly created list selects its first name.
            /// </summary>
            public int activeUserIndex;

            public UserListData()
            {}

            /// <summary>
            /// Assigns the source's users list rather than copying it, so adding a name through
            /// either object changes both.
            /// </summary>
            public UserListData(LoginManager.UserListData userListData, int activeUserIndex)
            {
                this.users = userListData.users;
                this.activeUserIndex = activeUserIndex;
            }

            /// <summary>
            /// ToList copies the given list, so later changes to the caller's list don't reach this
            /// object.
            /// </summary>
            public UserListData( List<string> users, int activeUserIndex)
            {
                this.users = users.ToList();
                this.activeUserIndex = activeUserIndex;
            }
        }

        public Settings settings = new Settings();
        SaveUtillity saveUtility;
        ContentManager contentManager;
        LevelManager levelManager;
        AvatarManager avatarManager;
        Localization localization;
        CommManager commManager;
        GameManager gameManager;
        #region Construct

        /// <summary>
        /// Zenject method injection; every service field is null until this runs, and the injected
        /// Settings replaces the default instance created above.
        /// </summary>
        [Inject]
        public void Construct(
            Settings settings,
            SaveUtillity saveUtility,
            ContentManager contentManager,
            LevelManager levelManager,
            AvatarManager avatarManager,
            Localization localization,
            CommManager commManager,
            GameManager gameManager
        )
        {
            this.settings = settings;
            this.saveUtility = saveUtility;
            this.contentManager = contentManager;
            this.levelManager = levelManager;
            this.avatarManager = avatarManager;
            this.localization = localization;
            this.commManager = commManager;
            this.gameManager = gameManager;
        }
        #endregion

        public void LoadUserSaveTemplate(bool useNewUserTestData = false)
        {
            // The path is the texts folder path followed by one of the two template paths from
            // settings; the loaded result overwrites userSaveTemplate.
            userSaveTemplate = Tools.LoadDataModelFromJsonFile<UserSavedData>(userSaveTemplate, contentManager.dataManager.ReturnFolderPath(PathFolderType.texts) + (useNewUserTestData ? settings.newUserTestSaveDataTemplatePath : settings.newUserSaveDataTemplatePath), true, true);
        }

        public void LoadUserList()
        {
            // A null result means no saved list exists; the branch below creates and persists one
            // so later calls find a list.
            userListData = saveUtility.Load<UserListData>(SaveFileType.userList, settings.debugOn);
            if (userListData == null)
            {
                if (settings.debugOn)
                    Debug.Log("No loginData file found. Creating new loginData file");

                userListData = new UserListData(); 
                // The default name becomes the only entry, and since activeUserIndex stays 0 it is
                // the selected user. It is added without the UserExists check that AddUser
                // applies.
                userListData.users.Add(gameManager.settings.defaultUserName);               
                SaveUserListData(userListData);
            }
        }

        public void SetActiveUser(string userName, int userIndex = -1)
        {
            // Only the in-memory index changes here; SaveActiveUserSelection writes it to disk.
            // The default -1 keeps the current index.
            saveUtility.SetActiveUser(userName);
            if (userIndex != -1)
                userListData.activeUserIndex = userIndex;
        }

        public void SaveActiveUserSelection()
        {
            if (settings.debugOn)
                Debug.Log("Saved selected user index: " + userListData.activeUserIndex);

            SaveUserListData(userListData);
        }

        public void SaveUserListData(UserListData userListData)
        {
            saveUtility.Save(userListData, SaveFileType.userList, settings.debugOn);
        }

        public bool AddUser(string userName, bool setActive = true)
        {
            // Trimming first means a name with surrounding spaces matches the same name without
            // them, and a name of only whitespace becomes empty and is rejected.
            userName = userName.Trim();

            // List.Contains compares exactly and case-sensitively, so names that differ only in
            // case are both accepted.
            if (string.IsNullOrEmpty(userName) || UserExists(userName))
            {
                Debug.LogWarning(userName + " invalid username");
                return false;
            }

            userListData.users.Add(userName);

            if (settings.debugOn)
                Debug.Log("Added new user: " + userName);

            // Because duplicates were rejected above, IndexOf finds the new name at Count - 1,
            // e.g. index 3 after adding to a list of three. The list itself is not saved here;
            // callers persist it separately.
            if (setActive)
                SetActiveUser(userName, userListData.users.IndexOf(userListData.users.Last()));

            return true;
        }

        public void LoadActiveUserData(bool useNewUserTestData = false)
        {
            // A null result means this user has no userData save yet.
            activeUserData = saveUtility.Load<UserSavedData>(SaveFileType.userData, settings.debugOn);
            if (activeUserData == null)
            {
                if (settings.debugOn)
                    Debug.Log("No UserData file found for user: " + ReturnActiveUserName() + ". Creating new save file");
                
                // The fresh save is written at once only when offline mode and local save data are
                // both on; otherwise it stays in memory.
                ResetUserData(useNewUserTestData, commManager.settings.offlineMode && commManager.settings.localSaveData);
            }
        }

        public void ResetUserData(bool useNewUserTestData = false, bool save = false)
        {
            LoadUserSaveTemplate(useNewUserTestData);
            // The new save is built from the template's userSaveJson and progressData parts.
            activeUserData = new UserSavedData(userSaveTemplate.userSaveJson, userSaveTemplate.progressData);

            if (save)
                SaveUserSavedData(activeUserData);
        }

        public void SaveActiveUserData()
        {
            if (activeUserData == null)
            {
                Debug.LogWarning("Missing activeUserData");
                return;
            }

            SaveUserSavedData(activeUserData);
        }

        public void SaveUserSavedData(UserSavedData userSavedData)
        {
            // Points the save file name at the active user's name, keeping the previous file name
            // when that is null; the change stays in saveUtility.settings for later saves.
            saveUtility.settings.userDataFileName = ReturnActiveUserName() ?? saveUtility.settings.userDataFileName;
            saveUtility.Save(userSavedData, SaveFileType.userData, settings.debugOn);
        }

        public void UpdateUserAvatar(int avatarId, bool save = false)
        {
            if (activeUserData == null)
            {
                Debug.LogWarning("Missing activeUserData");
                return;
            }

            activeUserData.userSaveJson.avatarId = avatarId;

            if (save)
                SaveActiveUserData();
        }

        public void UpdateShowIntroStatus(bool status, bool save = false)
        {
            if (activeUserData == null)
            {
                Debug.LogWarning("Missing activeUserData");
                return;
            }

            activeUserData.userSaveJson.showIntro = status;

            if (save)
                SaveActiveUserData();
        }

        public void UpdateMentorName(string name, bool save = false)
        {
            if (activeUserData == null)
            {
                Debug.LogWarning("Missing activeUserData");
                return;
            }

            activeUserData.userSaveJson.mentor = name;

            if (save)
                SaveActiveUserData();
        }

        public void UpdateScore(bool save = false)
        {
            // These guards also reject a save whose progressData.nodes is null; the score sum
            // below reads those nodes.
            if (activeUserData == null || (activeUserData != null && activeUserData.progressData.nodes == null))
            {
                Debug.LogWarning("Missing activeUserData");
                return;
            }

            // Recomputed from all task stars rather than incremented, so repeated calls give the
            // same value for unchanged progress.
            activeUserData.userSaveJson.score = ReturnAllUnitsTasksScoreSum();

            if (save)
                SaveActiveUserData();
        }

        public void UpdateFinalScore(int finalScore, bool save = false)
        {
            if (activeUserData == null || (activeUserData != null && activeUserData.progressData.nodes == null))
            {
                Debug.LogWarning("Missing activeUserData");
                return;
            }

            activeUserData.userSaveJson.finalScore = finalScore;

            if (save)
                SaveActiveUserData();
        }

        public void UpdateGameStatus(string gameStatus, bool save = false)
        {
            if (activeUserData == null || (activeUserData != null && activeUserData.progressData.nodes == null))
            {
                Debug.LogWarning("Missing activeUserData");
                return;
            }

            if (settings.debugOn)
                Debug.Log("GameStatus = " + gameStatus);

            activeUserData.userSaveJson.gameStatus = gameStatus;
           
            if (save)
                SaveActiveUserData();
        }

        public void UpdateGameResult(string result, bool save = false)
        {
            if (activeUserData == null || (activeUserData != null && activeUserData.progressData.nodes == null))
            {
                Debug.LogWarning("Missing activeUserData");
                return;
            }

            if (settings.debugOn)
                Debug.Log("GameResult = " + result);

            activeUserData.userSaveJson.gameResult = result;
           
            if (save)
                SaveActiveUserData();
        }

        /// <summary>
        /// taskStatus is stored as its enum name and taskScore as stars; the unit, level and game
        /// cascade runs only when both ids are found in the save.
        /// </summary>
        public void UpdateUserDataLevels(int unitId, int taskId, int taskScore, UnitStatus taskStatus, bool save = false)
        {
            if (activeUserData == null)
            {
                Debug.LogWarning("Missing activeUserData");
                return;
            }

            NodeProgress unitSavedData = activeUserData.progressData.ReturnNodeById(unitId);

            if (unitSavedData != null)
            {
                LessonProgress taskSavedData = unitSavedData.ReturnLessonById(taskId);
                if (taskSavedData != null)
                {
                    taskSavedData.game.gameState = taskStatus.ToString();
                    taskSavedData.game.stars = taskScore;

                    if (settings.debugOn)
                        Debug.Log(JsonConvert.SerializeObject(taskSavedData, Formatting.Indented));

                    // Runs on every update to a task of a finished unit, so the bonus and
                    // completed status are recomputed each time. Example: lesson stars 3, 2 and 3
                    // give totalStars 8, which ReturnRewardRange maps to a reward name.
                    if (AllTasksInUnitCompleted(unitSavedData.nodeId))
                    {                   
                        //compute bonus
                        var totalStars = (int)unitSavedData.lessons.Sum(item => item.game.stars);
                        // Units in the special category get no bonusType.
                        if(unitSavedData.CategoryId() != levelManager.settings.specialCategoryId)
                            unitSavedData.bonusType = levelManager.settings.ReturnRewardRange(totalStars).rewardName;

                        if (settings.debugOn)
                        Debug.Log(JsonConvert.SerializeObject(unitSavedData, Formatting.Indented));
                        
                        // The unit is marked completed even when all its tasks are
                        // completedPerfect.
                        UpdateUnitStatus(unitSavedData, UnitStatus.completed);
                    }

                    // Checked for the unit's level whether or not the unit just finished; a level
                    // with no units counts as completed.
                    if (AllUnitsInLevelCompleted(activeUserData, unitSavedData.Level()))
                    {
                        //unlock level
                        int newLevel = unitSavedData.Level() + 1;
                        // Example: a finished level 2 sets every unit of level 3 to unlock,
                        // whatever state they had; when no node has level 3 nothing changes.
                        if (LevelExists(activeUserData, newLevel))
                            UpdateAllUnitsStatusInLevel(activeUserData, newLevel, UnitStatus.unlock);
                    }

                    // Saves immediately through UpdateGameStatus, regardless of this method's save
                    // argument.
                    if (AllUnitsCompleted(activeUserData))
                        UpdateGameStatus(GameStatus.completed.ToString(), save: true);

                }
                else
                {
                    Debug.LogWarning("TaskId: " + taskId + " not found in save file");
                }
            }
            else
            {
                Debug.LogWarning("UnitId: " + unitId + " not found in save file");
            }

            //sort levels
            activeUserData.progressData.nodes = activeUserData.progressData.nodes.OrderBy(item => item.Level()).ToList();

            // Reached even when the unit or task was not found, after the nodes have been
            // reordered by level.
            if (save)
                SaveActiveUserData();
        }

        /// <summary>
        /// A task counts as done in either completed or completedPerfect state, and a unit with no
        /// lessons counts as finished (0 equals 0). Expects unitId to exist in the active save.
        /// </summary>
        public bool AllTasksInUnitCompleted(int unitId)
        {
            NodeProgress unitSavedData = activeUserData.progressData.ReturnNodeById(unitId);
            return unitSavedData.lessons.Where(item => (item.game.gameState == UnitStatus.completed.ToString() || item.game.gameState == UnitStatus.completedPerfect.ToString())).ToList().Count == unitSavedData.lessons.Count;
        }

        /// <summary>
        /// A level with no units returns true, as both counts are 0.
        /// </summary>
        public bool AllUnitsInLevelCompleted(UserSavedData userSavedData, int level)
        {
            List<NodeProgress> units = userSavedData.progressData.nodes.Where(item => item.Level() == level).ToList();
            return units.Where(item => (item.nodeState == UnitStatus.completed.ToString() || item.nodeState == UnitStatus.completedPerfect.ToString())).ToList().Count == units.Count;
        }

        /// <summary>
        /// Same completed-or-perfect test over every node; an empty node list returns true.
        /// </summary>
        public bool AllUnitsCompleted(UserSavedData userSavedData)
        {
            return userSavedData.progressData.nodes.Where(item => (item.nodeState == UnitStatus.completed.ToString() || item.nodeState == UnitStatus.completedPerfect.ToString())).ToList().Count == userSavedData.progressData.nodes.Count;
        }

        public void UpdateUnitStatus(NodeProgress unitSavedData, UnitStatus unitStatus)
        {
            if (settings.debugOn)
                Debug.Log("UnitId: " + unitSavedData.nodeId + ", status = " + unitStatus);

            // Stored as the enum's name string, the form the completion checks compare against.
            unitSavedData.nodeState = unitStatus.ToString();
        }

        public void UpdateAllUnitsStatusInLevel(UserSavedData userSavedData, int level, UnitStatus unitStatus)
        {
            List<NodeProgress> units = userSavedData.progressData.nodes.Where(item => item.Level() == level).ToList();
            foreach (var item in units)
            {
                if (item != null)
                {
                    UpdateUnitStatus(item, unitStatus);
                }
            }
        }

        public bool LevelExists(UserSavedData userSavedData, int level)
        {
            // True when at least one node reports this level.
            return userSavedData.progressData.nodes.FirstOrDefault(item => item.Level() == level) != null;
        }

        public string[] ReturnUserNames()
        {
            return userListData.users.ToArray();
        }

        public int ReturnActiveUserIndex()
        {
            return userListData.activeUserIndex;
        }

        public string ReturnActiveUserName()
        {
            if (settings.useUserList)
            {
                // An index at or past the end of the list gives null, and SaveUserSavedData then
                // keeps its previous file name.
                return (userListData.users.Count > userListData.activeUserIndex) ? userListData.users[userListData.activeUserIndex] : null;
            }
            return activeUsername;
        }

        public int ReturnAllUnitsTasksScoreSum()
        {
            // Flattens the lessons of every unit and adds their stars. Example: units with lesson
            // stars [3, 2] and [1] give 6.
            return activeUserData.progressData.nodes.SelectMany(unit => unit.lessons).ToList().Select(task => (int)task.game.stars ).Sum();
        }

        public string ReturnScoreTxt()
        {
            // Shows finalScore only when the game is completed and finalScore is not 0, otherwise
            // the running score. Example: completed with finalScore 0 and score 14 shows 14.
            return string.Format(localization.Txt("score-var"), activeUserData.userSaveJson.gameStatus == GameStatus.completed.ToString() && activeUserData.userSaveJson.finalScore != 0 ? activeUserData.userSaveJson.finalScore.ToString(): activeUserData.userSaveJson.score.ToString());
        }

        public int ReturnFinalTaskScore()
        {
            // Expects a node in the special category with at least one lesson; the stars of its
            // first lesson are returned as the final task score.
            NodeProgress unitData = activeUserData.progressData.nodes.FirstOrDefault(item => item.CategoryId() == levelManager.settings.specialCategoryId);
            return (int)unitData.lessons[0].game.stars;
        }

        public bool UserExists(string userName)
        {
            // Exact, case-sensitive comparison; AddUser trims names before calling this.
            return userListData.users.Contains(userName);
        }

        public bool HasMentor()
        {
            return !Tools.IsNullOrEmpty(activeUserData.userSaveJson.mentor);            
        }

        public string ReturnMentorName()
        {
            return activeUserData.userSaveJson.mentor;
        }
    }
}
