/*
 * Holds the player's session data in a UserDataSet and sends OAuth calls for the selected server
 * set. Zenject calls Construct to wire in settings and managers and to build the OAuth client.
 * Init must then run before any call that reads userDataSet, since only Init and ResetData create
 * it. The dummy loaders find a file name by its description in Settings.dummyJsons, add it to
 * dummyJsonRootPath, and store what they parse in userDataSet; with debugOn they log it as
 * serialized JSON. The setters and getters guard against missing data and log warnings, and
 * ReturnNodeById merges organisation node data with progress from ProgressManager.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using Zenject;
using Template.Helpers;

namespace Template.Client
{
    public class CommManager
    {
        /// <summary>
        /// Built in Construct, so it exists before Init; ResetData clears its data but keeps the
        /// same instance.
        /// </summary>
        public OAuthCalls oAuthCalls;
        /// <summary>
        /// Null until Init runs; most methods below check for null, but GetAccessToken, the dummy
        /// loaders and UpdateLevelDataCurrentUserAvatarSettings do not.
        /// </summary>
        public UserDataSet userDataSet;
        public Settings settings;
        ClientManager clientManager;
        ProgressManager progressManager;

        /// <summary>
        /// Zenject calls this on injection. ReturnSelectedServerSet returns null when no server
        /// set's description matches selectedServerSet, and that null is what OAuthCalls.Init then
        /// gets.
        /// </summary>
        [Inject]
        public void Construct(Settings settings, ClientManager clientManager, ProgressManager progressManager)
        {
            this.settings = settings;
            this.clientManager = clientManager;
            this.progressManager = progressManager;

            oAuthCalls = new OAuthCalls();
            oAuthCalls.Init(settings.oAuthData, settings.ReturnSelectedServerSet());
        }

        public void Init()
        {
            userDataSet = new UserDataSet();
        }

        /// <summary>
        /// The server set is looked up again on each call, so a change to selectedServerSet after
        /// Construct affects this call but not the set given to OAuthCalls.Init.
        /// </summary>
        public void NetStatus(IReturnCommunication returnCommObj)
        {
            oAuthCalls.NetStatusAttempt(returnCommObj, settings.ReturnSelectedServerSet(), settings.allowCarrierDataNetwork);
        }

        /// <summary>
        /// Stores the login data before the request is sent, so Init must have run; with a null
        /// userDataSet this throws before any call is made.
        /// </summary>
        public void GetAccessToken(IReturnCommunication returnCommObj, AccessGrantType accessGrantType, Identification identification)
        {
            // In the specific case of client identification, Save the login data as provided
            userDataSet.playerData.SetLoginData(identification);

            oAuthCalls.GetAccessToken(returnCommObj, accessGrantType, identification);
        }

        /// <summary>
        /// Offline counterpart of GetAccessToken: no request is sent, and the result goes straight
        /// back to returnCommObj.
        /// </summary>
        public void GetDummyAccessToken(IReturnCommunication returnCommObj, AccessGrantType accessGrantType, Identification identification)
        {
            // Stays null when the identification does not equal the configured dummyUser, so the
            // callback then receives null.
            TokenInfo tokenInfo = null;

            // In the specific case of client identification, check this is the valid dummy user
            if(settings.dummyUser.Equals(identification))
            {
                // Unlike GetAccessToken, this path sets identification directly instead of calling
                // SetLoginData.
                tokenInfo = new TokenInfo(identification.username);
                // Save the login data as provided
                userDataSet.playerData.identification = identification;
            }
            // return results
            if(returnCommObj != null) returnCommObj.LoginUserResult(tokenInfo);

        }

        /// <summary>
        /// Each dummy loader needs a DummyJson entry with the matching description: ReturnDummyjson
        /// returns null otherwise, and reading fileName then throws.
        /// </summary>
        public void LoadDummyUserDetails()
        {
            RootUserDetails rootUserDetails = new RootUserDetails();
            rootUserDetails = Tools.LoadDataModelFromJsonFile(rootUserDetails, settings.dummyJsonRootPath + settings.ReturnDummyjson("userDetails").fileName, settings.debugOn);
            // No null check here. SetUserDetails only applies the data when playerData already has
            // a userDetails object.
            SetUserDetails(rootUserDetails.userDetails);
            if(settings.debugOn)
            {
                string serializedData = Newtonsoft.Json.JsonConvert.SerializeObject(userDataSet.playerData.userDetails);
                Debug.Log("Serialized data: \n" + serializedData);
            }
        }

        /// <summary>
        /// userDataSet.orgSettings is replaced only when the file yields an orgSettings object, so
        /// a missing section keeps the earlier value.
        /// </summary>
        public void LoadDummyOrgSettings()
        {
            RootOrgSettings rootOrgSettings = new RootOrgSettings();
            rootOrgSettings = Tools.LoadDataModelFromJsonFile(rootOrgSettings, settings.dummyJsonRootPath + settings.ReturnDummyjson("orgSettings").fileName, settings.debugOn);
            if(rootOrgSettings.orgSettings != null)
            {
                userDataSet.orgSettings = rootOrgSettings.orgSettings;

                if(settings.debugOn)
                {
                    string serializedData = Newtonsoft.Json.JsonConvert.SerializeObject(userDataSet.orgSettings);
                    Debug.Log("Serialized data: \n" + serializedData);
                }
            }
        }

        /// <summary>
        /// Same pattern as LoadDummyOrgSettings: levelData is replaced only when the parsed root
        /// holds one.
        /// </summary>
        public void LoadDummyLevelData()
        {
            RootLevelData rootLevelData = new RootLevelData();
            rootLevelData = Tools.LoadDataModelFromJsonFile(rootLevelData, settings.dummyJsonRootPath + settings.ReturnDummyjson("levelData").fileName, settings.debugOn);
            if(rootLevelData.levelData != null)
            {
                userDataSet.levelData = rootLevelData.levelData;

                if(settings.debugOn)
                {
                    string serializedData = Newtonsoft.Json.JsonConvert.SerializeObject(userDataSet.levelData);
                    Debug.Log("Serialized data: \n" + serializedData);
                }
            }
        }

        public void SaveDummyLevelData()
        {
        }

        /// <summary>
        /// Writes into playerData instead of the top level of userDataSet, which is where
        /// ReturnProgressData reads it.
        /// </summary>
        public void LoadDummyProgressData()
        {
            RootProgressData rootProgressData = new RootProgressData();
            rootProgressData = Tools.LoadDataModelFromJsonFile(rootProgressData, settings.dummyJsonRootPath + settings.ReturnDummyjson("progressData").fileName, settings.debugOn);
            if(rootProgressData.progressData != null)
            {
                userDataSet.playerData.progressData = rootProgressData.progressData;

                if(settings.debugOn)
                {
                    string serializedData = Newtonsoft.Json.JsonConvert.SerializeObject(userDataSet.playerData.progressData);
                    Debug.Log("Serialized data: \n" + serializedData);
                }
            }
        }

        /// <summary>
        /// A missing userSaveJson section leaves the field as it was, so HasUserSaveJson stays
        /// false on a fresh UserDataSet.
        /// </summary>
        public void LoadDummyUserSaveJson()
        {
            string fullPath = settings.dummyJsonRootPath + settings.ReturnDummyjson("userSaveJson").fileName;

            RootUserSaveJson rootUserSaveJson = new RootUserSaveJson();
            rootUserSaveJson = Tools.LoadDataModelFromJsonFile(rootUserSaveJson, fullPath, settings.debugOn);
            if(rootUserSaveJson.userSaveJson != null)
            {
                userDataSet.userSaveJson = rootUserSaveJson.userSaveJson;

                if(settings.debugOn)
                {
                    string serializedData = Newtonsoft.Json.JsonConvert.SerializeObject(userDataSet.userSaveJson);
                    Debug.Log("Serialized data: \n" + serializedData);
                }
            }
        }

        public void SaveDummyUserSaveJson()
        {
        }

        /// <summary>
        /// Unlike the other loaders, this returns the data to the caller and does not store it in
        /// userDataSet; it returns null with a warning when the section is missing.
        /// </summary>
        public LeaderboardData LoadDummyLeaderboardData()
        {
            string fullPath = settings.dummyJsonRootPath + settings.ReturnDummyjson("leaderboardData").fileName;
            RootLeaderboardData rootLeaderboardData = new RootLeaderboardData();
            rootLeaderboardData = Tools.LoadDataModelFromJsonFile(rootLeaderboardData, fullPath, settings.debugOn);
            if(rootLeaderboardData.leaderboardData != null)
            {
                if(settings.debugOn)
                {
                    string serializedData = Newtonsoft.Json.JsonConvert.SerializeObject(rootLeaderboardData.leaderboardData);
                    DebugData(serializedData);
                }

                return rootLeaderboardData.leaderboardData;
            }

            Debug.LogWarning("Missing leaderboard data");

            return null;
        }

        /// <summary>
        /// The avatar options must be loaded before LoadAvatarImagesLocally, which does nothing
        /// while avatarOptions is null.
        /// </summary>
        public void LoadDummyAvatarOptions()
        {
            string fullPath = settings.dummyJsonRootPath + settings.ReturnDummyjson("avatarOptions").fileName;
            RootAvatarOptions rootAvatarOptions = new RootAvatarOptions();
            rootAvatarOptions = Tools.LoadDataModelFromJsonFile(rootAvatarOptions, fullPath, settings.debugOn);
            if(rootAvatarOptions.avatarOptions != null)
            {

                // Stores a copy made by Tools.CloneJson, not the parsed object.
                userDataSet.avatarOptions = Tools.CloneJson(rootAvatarOptions.avatarOptions);

                if(settings.debugOn)
                {
                    string serializedData = Newtonsoft.Json.JsonConvert.SerializeObject(userDataSet.avatarOptions);
                    Debug.Log("Serialized data: \n" + serializedData);
                }
            }
        }

        /// <summary>
        /// Assigns sprites to both the avatars list and the backColors list, since both hold
        /// AvatarOptions.Avatar entries.
        /// </summary>
        public void LoadAvatarImagesLocally(string imagePath)
        {
            if(userDataSet != null && userDataSet.avatarOptions != null)
            {
                LoadAvatarListLocally(userDataSet.avatarOptions.avatars, imagePath);
                LoadAvatarListLocally(userDataSet.avatarOptions.backColors, imagePath);
            }
        }

        /// <summary>
        /// Each avatar's categoryId must match a category id: FirstOrDefault returns null when none
        /// does, and reading name then throws.
        /// </summary>
        void LoadAvatarListLocally(List<AvatarOptions.Avatar> avatarList, string imagePath)
        {
            foreach(AvatarOptions.Avatar avatar in avatarList)
            {
                string categoryName = userDataSet.avatarOptions.categories.FirstOrDefault(item => item.id == avatar.categoryId).name;
                avatar.sprite = LoadAvatarFileLocally(imagePath, categoryName, avatar);
            }
        }

        /// <summary>
        /// Path example: imagePath "Avatars/", category "Hats" and file "cap.png" give
        /// "Avatars/Hats/cap". Replace removes every ".png" in the name, not only a trailing one.
        /// </summary>
        private Sprite LoadAvatarFileLocally(string imagePath, string categoryName, AvatarOptions.Avatar avatar)
        {
            return Tools.LoadResourceSprite(imagePath + categoryName + "/" + avatar.ReturnSpriteFileName().Replace(".png", string.Empty));
        }

        /// <summary>
        /// Goes through SetUserAvatarSettings, so the stored settings are the cloned copy, not the
        /// parsed object.
        /// </summary>
        public void LoadDummyUserAvatarSettings()
        {
            string fullPath = settings.dummyJsonRootPath + settings.ReturnDummyjson("userAvatarSettings").fileName;
            RootUserAvatarSettings rootUserAvatarSettings = new RootUserAvatarSettings();
            rootUserAvatarSettings = Tools.LoadDataModelFromJsonFile(rootUserAvatarSettings, fullPath, settings.debugOn);
            if(rootUserAvatarSettings.userAvatarSettings != null)
            {
                SetUserAvatarSettings(rootUserAvatarSettings.userAvatarSettings);

                if(settings.debugOn)
                {
                    string serializedData = Newtonsoft.Json.JsonConvert.SerializeObject(userDataSet.userAvatarSettings);
                    Debug.Log("Serialized data: \n" + serializedData);
                }
            }
        }

        public void SaveDummyUserAvatarSettings()
        {
        }

        void DebugData(string serializedData)
        {
            Debug.Log("Serialized data: \n" + serializedData);
        }

        /// <summary>
        /// Identification is the gate for the token and UserDetails getters, so those return null
        /// until login data has been set.
        /// </summary>
        public bool HasPlayerIdentificationData()
        {
            return (userDataSet != null && userDataSet.playerData != null && userDataSet.playerData.identification != null);
        }

        #region Methods to Set Data

        /// <summary>
        /// Does nothing when no identification has been stored yet, so call it after GetAccessToken
        /// or GetDummyAccessToken has saved one.
        /// </summary>
        public void SetAccessToken(TokenInfo tokenInfo)
        {
            if(HasPlayerIdentificationData())
            {
                userDataSet.playerData.identification.tokenInfo = tokenInfo;
            }
        }

        public TokenInfo ReturnAccessToken()
        {
            if(HasPlayerIdentificationData())
            {
                return userDataSet.playerData.identification.tokenInfo;
            }
            Debug.LogWarning("userDataSet empty - Access Token");
            return null;
        }

        /// <summary>
        /// Replaces the details only when a userDetails object already exists, so a null one on
        /// playerData blocks any update.
        /// </summary>
        public void SetUserDetails(UserDetails userDetails)
        {
            if(userDataSet != null && userDataSet.playerData != null && userDataSet.playerData.userDetails != null)
            {
                userDataSet.playerData.SetUserDetails(userDetails);
            }
        }

        public void SetUserAvatarSettings(UserAvatarSettings userAvatarSettings)
        {
            if(userDataSet != null)
            {
                // It should set the data should be a copy not a reference
                userDataSet.userAvatarSettings = Tools.CloneJson(userAvatarSettings);
            }
        }

        /// <summary>
        /// Does not check that either avatar appears in avatarOptions; playerData receives them as
        /// passed.
        /// </summary>
        public void SetPlayerAvatar(AvatarOptions.Avatar avatar, AvatarOptions.Avatar backColor)
        {
            if(userDataSet != null && userDataSet.playerData != null)
            {
                // This should select the avatar in playerData - which is the avatar chosen by the player for use
                userDataSet.playerData.SetPlayerAvatar(avatar, backColor);
            }
        }

        public void SetOrgSettings(OrgSettings orgSettings)
        {
            if(userDataSet != null)
            {
                userDataSet.orgSettings = orgSettings;
            }
        }

        /// <summary>
        /// Replaces the data only when a levelData object already exists. UserDataSet creates one
        /// by default, so this blocks only after something sets it to null.
        /// </summary>
        public void SetLevelData(LevelData levelData)
        {
            if(userDataSet != null && userDataSet.playerData != null && userDataSet.levelData != null)
            {
                userDataSet.levelData = levelData;
            }
        }

        public void SetUserSaveJson(UserSaveJson userSaveJson)
        {
            if(userDataSet != null)
            {
                userDataSet.userSaveJson = userSaveJson;
            }
        }

        /// <summary>
        /// No null guards: levelData, progressData.currentNodeId and userDetails.userId must all be
        /// set, and the node and player settings must exist, or this throws.
        /// </summary>
        public void UpdateLevelDataCurrentUserAvatarSettings()
        {
            userDataSet.levelData.ReturnNodeData(userDataSet.playerData.progressData.currentNodeId).ReturnPlayerNodeSettings(userDataSet.playerData.userDetails.userId).userAvatarSettings = userDataSet.userAvatarSettings;
        }

        #endregion

        #region Methods to Get Data

        /// <summary>
        /// Gated on identification, not on userDetails itself, so this can still return null after
        /// the check passes.
        /// </summary>
        public UserDetails ReturnUserDetails()
        {
            if(HasPlayerIdentificationData())
            {
                return userDataSet.playerData.userDetails;
            }
            Debug.LogWarning("userDataSet empty - UserDetails");
            return null;
        }

        public PlayerData ReturnPlayerData()
        {
            if(userDataSet != null && userDataSet.playerData != null)
            {
                return userDataSet.playerData;
            }
            Debug.LogWarning("userDataSet empty - PlayerData");
            return null;
        }

        public LevelData ReturnLevelData()
        {
            if(userDataSet != null && userDataSet.levelData != null)
            {
                return userDataSet.levelData;
            }
            Debug.LogWarning("userDataSet empty - LevelData");
            return null;
        }

        public ProgressData ReturnProgressData()
        {
            if(userDataSet != null && userDataSet.playerData != null && userDataSet.playerData.progressData != null)
            {
                return userDataSet.playerData.progressData;
            }
            Debug.LogWarning("userDataSet empty - ProgressData");
            return null;
        }

        /// <summary>
        /// Empty level lists count as no settings, so a default OrgSettings created by UserDataSet
        /// reports false.
        /// </summary>
        public bool HasOrgSettings()
        {
            return (userDataSet != null && userDataSet.orgSettings != null && userDataSet.orgSettings.levels.Any());
        }

        public bool HasUserSaveJson()
        {
            return (userDataSet != null && userDataSet.userSaveJson != null);
        }

        /// <summary>
        /// Likewise, an AvatarOptions with no avatars reports false even though the object exists.
        /// </summary>
        public bool HasAvatarOptions()
        {
            return (userDataSet != null && userDataSet.avatarOptions != null && userDataSet.avatarOptions.avatars.Any());
        }

        public bool HasAvatarSettings()
        {
            return (userDataSet != null && userDataSet.userAvatarSettings != null);
        }

        public OrgSettings ReturnOrgSettings()
        {
            if(userDataSet != null && userDataSet.orgSettings != null)
            {
                return userDataSet.orgSettings;
            }
            Debug.LogWarning("userDataSet empty - OrgSettings");
            return null;
        }

        /// <summary>
        /// Finds the node in the level given by userDetails.level. When ProgressManager has
        /// progress data, it copies the node state, the bonus type and each lesson's game state
        /// onto the node. Progress must then hold an entry for nodeId. Lessons with no matching
        /// lessonId in progress keep the game state they already had.
        /// </summary>
        public Node ReturnNodeById(int nodeId)
        {
            if(userDataSet != null && userDataSet.playerData != null && userDataSet.playerData.userDetails != null && userDataSet.orgSettings != null)
            {
                Node node = ReturnOrgSettings().ReturnLevelById(ReturnPlayerData().userDetails.level).ReturnNodeById(nodeId);

                if(progressManager.ReturnProgressData() != null)
                {
                    NodeProgress nodePrgress = progressManager.ReturnProgressData().ReturnNodeById(nodeId);
                    node.nodeState = nodePrgress.nodeState;
                    node.bonusType = nodePrgress.bonusType;

                    // Now Add the game state to each node's lesson
                    foreach(Lesson lesson in node.lessons)
                    {
                        LessonProgress lessonProgress = nodePrgress.lessons.FirstOrDefault(item => item.lessonId == lesson.lessonId);
                        if(lessonProgress != null)
                        {
                            lesson.game.gameState = lessonProgress.game.gameState;
                        }
                    }
                }

                return node;
            }
            Debug.LogWarning("userDataSet empty - ReturnNodeById");
            return null;
        }

        /// <summary>
        /// No guard: ReturnPlayerData returns null when data is missing, and reading userDetails
        /// then throws.
        /// </summary>
        public int ActiveLevel()
        {
            return ReturnPlayerData().userDetails.level;
        }

        /// <summary>
        /// Creates a fresh data set in place of the old one and clears the OAuth client's data.
        /// Anything holding references to the old objects keeps the stale data.
        /// </summary>
        public void ResetData()
        {
            userDataSet = new UserDataSet();
            oAuthCalls.ClearData();
        }

        #endregion

        /// <summary>
        /// Serialized configuration. Dummy files and server sets are picked by matching their
        /// description strings.
        /// </summary>
        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public bool offlineMode;
            public bool localSaveData;
            public bool onLineCallUserDetails;
            public string clientResourcesFolder;
            public string dummyJsonRootPath;
            public bool allowCarrierDataNetwork;
            public string selectedServerSet;
            public OAuthData oAuthData;
            public Identification dummyUser = new Identification();
            public List<DummyJson> dummyJsons = new List<DummyJson>();
            public List<ServerSet> serverSets = new List<ServerSet>();
            public List<UserDataSet> dummyUserSets;

            /// <summary>
            /// When descriptions repeat, the first match wins; with no match it returns null.
            /// </summary>
            public DummyJson ReturnDummyjson(string description)
            {
                return dummyJsons.FirstOrDefault(json => json.description == description);
            }

            /// <summary>
            /// Returns null when selectedServerSet matches no entry, and the first entry when
            /// several share the description.
            /// </summary>
            public ServerSet ReturnSelectedServerSet()
            {
                return serverSets.FirstOrDefault(item => item.description == selectedServerSet);
            }

        }

        /// <summary>
        /// userSaveJson and userAvatarSettings start null, so HasUserSaveJson and HasAvatarSettings
        /// begin false. The other four start as empty objects, which is why HasOrgSettings and
        /// HasAvatarOptions also check their contents.
        /// </summary>
        public class UserDataSet
        {

            public UserSaveJson userSaveJson;
            public UserAvatarSettings userAvatarSettings;
            public PlayerData playerData = new PlayerData();
            public LevelData levelData = new LevelData();
            public OrgSettings orgSettings = new OrgSettings();
            public AvatarOptions avatarOptions = new AvatarOptions();
        }

        [Serializable]
        public class DummyJson
        {
            public string description;
            public string fileName;
        }
    }
}
