/*
 * Wraps a set of REST calls configured in OAuthData: it obtains an OAuth access token, then issues
 * mostly bearer-authenticated GET and JSON POST requests plus a reachability-and-ping check. Each
 * public Attempt method looks up an ApiCall by its description, points the matching action field
 * at a Save method and starts a UniRx coroutine, keeping the subscription in dataStream. When the
 * UnityWebRequest finishes, the coroutine sets currentReturnCommObj to the caller's
 * IReturnCommunication, decodes the response through StaticData and invokes the action. The Save
 * method then assigns a property whose setter forwards the value to that receiver's result method.
 * The HTTP coroutines clear the receiver afterwards, so setters call back only while a response is
 * being delivered, and oAuthData must be set, normally by Init, before any Attempt call.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Template.Helpers;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;

namespace Template.Client
{
    /// <summary>
    /// One instance holds a single receiver slot and a single dataStream, shared by every request
    /// it starts; each request installs the receiver it was given just before delivering its own
    /// result.
    /// </summary>
    public class OAuthCalls
    {
        /// <summary>
        /// Source of ApiCall definitions, looked up by description in every Attempt method, and of
        /// the debugOn flag that turns on request logging.
        /// </summary>
        public OAuthData oAuthData;

        /// <summary>
        /// Backing fields are written by the matching property setter, or directly where a value
        /// must change without a callback: ClearData, GetAccessToken and the Post methods that seed
        /// a model.
        /// </summary>
        TokenInfo _tokenInfo;
        private RootUserDetails _rootUserDetails;
        private RootUserMetadata _rootUserMetadata;
        private UserMetadata _userMetadata;
        private RootProgressData _rootProgressData;
        private RootLevelData _rootLevelData;
        private RootOrgSettings _rootOrgSettings;
        private RootReportResponse _rootReportResponse;
        private Lesson _lesson;
        private UserDataJson _userDataJson;
        private UserAvatarSettings _userAvatarSettings;
        private UserClassCode _userClassCode;
        private RootLeaderboardData _rootLeaderboardData;
        private PingResult _pingResult;
        private string _stringJson;


        /// <summary>
        /// Subscription of the most recently started coroutine. Each Attempt overwrites it, and
        /// Init disposes it to stop that coroutine; earlier subscriptions are not tracked here.
        /// </summary>
        System.IDisposable dataStream;
        /// <summary>
        /// Receiver for the property setters. The HTTP coroutines set it just before invoking their
        /// action and clear it afterwards; NetStatusCall sets it but does not clear it, and
        /// ClearCurrentReturnCommObj resets it.
        /// </summary>
        IReturnCommunication currentReturnCommObj;

        /// <summary>
        /// Delegates invoked with a decoded response. Each Attempt method assigns its Save method
        /// with =, which replaces any handler other code added to these public fields.
        /// </summary>
        public Action<TokenInfo> actionTokenInfo;
        public Action<RootUserDetails> actionRootUserDetails;
        public Action<RootProgressData> actionRootProgressData;
        public Action<RootUserMetadata> actionRootUserMetadata;
        public Action<UserMetadata> actionUserMetadata;
        public Action<RootLevelData> actionRootLevelData;
        public Action<RootOrgSettings> actionRootOrgSettings;
        public Action<RootReportResponse> actionRootReportResponse;
        public Action<Lesson> actionLesson;
        public Action<UserDataJson> actionUserDataJson;
        public Action<UserAvatarSettings> actionUserAvatarSettings;
        public Action<UserClassCode> actionUserClassCode;
        public Action<RootLeaderboardData> actionRootLeaderboardData;
        public Action<PingResult> actionNetStatus;
        public Action<string> actionStringJson;

        /// <summary>
        /// Kept from Init; the same object is handed to oAuthData.Init.
        /// </summary>
        ServerSet currentServerSet;

        public OAuthCalls() { }
        /// <summary>
        /// The setter forwards the new token to LoginUserResult when a receiver is set.
        /// GetAccessToken and ClearData write _tokenInfo directly, which changes the token without
        /// that callback.
        /// </summary>
        public TokenInfo TokenInfo
        {
            get => _tokenInfo;
            set
            {
                _tokenInfo = value;

                if (currentReturnCommObj != null)
                {
                    currentReturnCommObj.LoginUserResult(_tokenInfo);
                }
            }
        }
        /// <summary>
        /// The setter forwards the inner userDetails to GetUserDetailsResult rather than the root
        /// object.
        /// </summary>
        public RootUserDetails RootUserDetails
        {
            get => _rootUserDetails;
            set
            {
                _rootUserDetails = value;

                if (currentReturnCommObj != null)
                {
                    currentReturnCommObj.GetUserDetailsResult(_rootUserDetails.userDetails);
                }
            }
        }
        /// <summary>
        /// Forwards the inner userMetadata. The UserMetadata property below reports through the
        /// same GetUserMetadataResult, so a receiver cannot tell from the callback which Post
        /// method produced the value.
        /// </summary>
        public RootUserMetadata RootUserMetadata
        {
            get => _rootUserMetadata;
            set
            {
                _rootUserMetadata = value;

                if (currentReturnCommObj != null)
                {
                    currentReturnCommObj.GetUserMetadataResult(_rootUserMetadata.userMetadata);
                }
            }
        }

        public UserMetadata UserMetadata
        {
            get => _userMetadata;
            set
            {
                _userMetadata = value;

                if (currentReturnCommObj != null)
                {
                    currentReturnCommObj.GetUserMetadataResult(_userMetadata);
                }
            }
        }
        /// <summary>
        /// The null-conditional passes null to GetProgressDataResult when the root is null, instead
        /// of reading progressData from it.
        /// </summary>
        public RootProgressData RootProgressData
        {
            get => _rootProgressData;
            set
            {
                _rootProgressData = value;
                if (currentReturnCommObj != null)
                {
                    currentReturnCommObj.GetProgressDataResult(_rootProgressData?.progressData);
                }
            }
        }
        /// <summary>
        /// Forwards the inner levelData to GetLevelDataResult.
        /// </summary>
        public RootLevelData RootLevelData
        {
            get => _rootLevelData;
            set
            {
                _rootLevelData = value;
                if (currentReturnCommObj != null)
                {
                    currentReturnCommObj.GetLevelDataResult(_rootLevelData.levelData);
                }
            }
        }
        public RootOrgSettings RootOrgSettings
        {
            get => _rootOrgSettings;
            set
            {
                _rootOrgSettings = value;
                if (currentReturnCommObj != null)
                {
                    currentReturnCommObj.GetOrgSettingsResult(_rootOrgSettings.orgSettings);
                }
            }
        }
        /// <summary>
        /// Forwards the inner report. PostReportAttempt seeds the backing field with the caller's
        /// response object before the request starts.
        /// </summary>
        public RootReportResponse RootReportResponse
        {
            get => _rootReportResponse;
            set
            {
                _rootReportResponse = value;
                if (currentReturnCommObj != null)
                {
                    currentReturnCommObj.PostReportResult(_rootReportResponse.report);
                }
            }
        }

        /// <summary>
        /// Filled by GetContentDataByLessonIdAttempt; the setter reports through
        /// GetLessonDataResult.
        /// </summary>
        public Lesson LessonContent
        {
            get => _lesson;
            set
            {
                _lesson = value;
                if (currentReturnCommObj != null)
                {
                    currentReturnCommObj.GetLessonDataResult(_lesson);
                }
            }
        }

        /// <summary>
        /// Receives the GET result and also the replies of PostUserDataJsonAttempt and
        /// PostUserAvatarSettingsAttempt, all reported through GetUserDataJson.
        /// </summary>
        public UserDataJson UserDataJson
        {
            get => _userDataJson;
            set
            {
                _userDataJson = value;
                if (currentReturnCommObj != null)
                {
                    currentReturnCommObj.GetUserDataJson(_userDataJson);
                }
            }
        }
        public UserAvatarSettings UserAvatarSettings
        {
            get => _userAvatarSettings;
            set
            {
                _userAvatarSettings = value;
                if (currentReturnCommObj != null)
                {
                    currentReturnCommObj.GetUserAvatarSettings(_userAvatarSettings);
                }
            }
        }
        /// <summary>
        /// Filled by the reply of PostUserClassCodeAttempt.
        /// </summary>
        public UserClassCode UserClassCode
        {
            get => _userClassCode;
            set
            {
                _userClassCode = value;
                if (currentReturnCommObj != null)
                {
                    currentReturnCommObj.GetUserClassCode(_userClassCode);
                }
            }
        }
        /// <summary>
        /// As with RootProgressData, a null root forwards null to the receiver.
        /// </summary>
        public RootLeaderboardData RootLeaderboardData
        {
            get => _rootLeaderboardData;
            set
            {
                _rootLeaderboardData = value;
                if (currentReturnCommObj != null)
                {
                    currentReturnCommObj.GetLeaderboardDataResult(_rootLeaderboardData?.leaderboardData);
                }
            }
        }
        /// <summary>
        /// Unlike most setters, this one logs a warning when no receiver is set, for example when
        /// NetStatusAttempt was given a null returnCommObj.
        /// </summary>
        public PingResult PingResult
        {
            get => _pingResult;
            set
            {
                _pingResult = value;

                if (currentReturnCommObj != null)
                {
                    currentReturnCommObj.NetStatusResult(_pingResult);
                }
                else
                {
                    Debug.LogWarning("Missing currentReturnCommObj");
                }
            }
        }
        /// <summary>
        /// Receives the raw response text of GetGenericJsonAttempt, with no deserialization.
        /// </summary>
        public string StringJson
        {
            get => _stringJson;
            set
            {
                _stringJson = value;

                if (currentReturnCommObj != null)
                {
                    currentReturnCommObj.StringJsonResult(_stringJson);
                }
                else
                {
                    Debug.LogWarning("Missing currentReturnCommObj");
                }
            }
        }

        /// <summary>
        /// Stores the configuration, lets OAuthData prepare itself for the chosen server, then
        /// disposes the latest subscription so a coroutine started under the previous configuration
        /// stops.
        /// </summary>
        public void Init(OAuthData oAuthData, ServerSet currentServerSet)
        {
            this.oAuthData = oAuthData;
            this.currentServerSet = currentServerSet;

            oAuthData.Init(currentServerSet);

            if (dataStream != null)
            {
                dataStream.Dispose();
                dataStream = null;
            }
        }

        /// <summary>
        /// Writes the field, not the property, so no LoginUserResult callback fires. Other cached
        /// results are kept.
        /// </summary>
        public void ClearData()
        {
            _tokenInfo = null;
        }

        /// <summary>
        /// Runs NetStatusCall against the given serverSet rather than currentServerSet. The current
        /// PingResult value is passed in as the starting model, and the outcome reaches
        /// returnCommObj.NetStatusResult through SaveNetStatus and the PingResult setter.
        /// </summary>
        public void NetStatusAttempt(
            IReturnCommunication returnCommObj,
            ServerSet serverSet,
            bool allowCarrierDataNetwork)
        {
            actionNetStatus = SaveNetStatus;
            dataStream = Observable.FromCoroutine<PingResult>((observer) =>

                NetStatusCall<PingResult>(
                    PingResult,
                    actionNetStatus,
                    serverSet,
                    observer,
                    returnCommObj,
                    allowCarrierDataNetwork,
                    oAuthData.debugOn)
            ).Subscribe();
        }

        /// <summary>
        /// Password grant uses the call described as POST_UserAccessToken and fills grant_type,
        /// username and password. Client grant uses GET_UserDetails and sets only grant_type, and
        /// any other grant type sets no parameters.
        /// </summary>
        public void GetAccessToken(IReturnCommunication returnCommObj, AccessGrantType accessGrantType, Identification id)
        {
            string apiCallDescription = accessGrantType == AccessGrantType.Client ?
                "GET_UserDetails" : accessGrantType == AccessGrantType.Password ?
                "POST_UserAccessToken" : string.Empty;

            ApiCall apiCall = oAuthData.ReturnApiCallByDescription(apiCallDescription);

            // A missing description only logs a warning and returns, so no callback reaches
            // returnCommObj. Every Attempt method below uses the same guard.
            if (apiCall == null)
            {
                Debug.LogWarning("ApiCall " + apiCallDescription + " not exist");
                return;
            }

            // id is read only for the password grant, so for the client grant it need not carry
            // credentials.
            if (accessGrantType == AccessGrantType.Password)
            {
                apiCall.UpdateParameter("grant_type", "password", true);
                apiCall.UpdateParameter("username", id.username, true);
                apiCall.UpdateParameter("password", id.password, true);
            }
            else if (accessGrantType == AccessGrantType.Client)
            {
                apiCall.UpdateParameter("grant_type", "client_credentials", true);
            }

            // Cleared before the coroutine starts, so the TokenInfo value read as dataModel is
            // null. On an HTTP error AccessTokenPostCall passes that null to SaveTokenInfo, and
            // the receiver's LoginUserResult gets null as the failure signal.
            _tokenInfo = null;
            actionTokenInfo = SaveTokenInfo;
            dataStream = Observable.FromCoroutine<TokenInfo>(
                (observer) =>

                AccessTokenPostCall<TokenInfo>(TokenInfo, apiCall, observer, actionTokenInfo, returnCommObj, oAuthData.debugOn)
                ).Subscribe();
        }

#region GetMethods --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- ---
        /// <summary>
        /// Fetches user details with the given bearer token. dataModel is the RootUserDetails value
        /// current when the coroutine starts, and the reply reaches GetUserDetailsResult; the GET
        /// Attempt methods below differ only in model type, Save method and result method.
        /// </summary>
        public void GetUserDetailsAttempt(string apiCallDescription, IReturnCommunication returnCommObj, TokenInfo tokenInfo)
        {
            ApiCall apiCall = oAuthData.ReturnApiCallByDescription(apiCallDescription);

            if (apiCall == null)
            {
                Debug.LogWarning("ApiCall " + apiCallDescription + " not exist");
                return;
            }


            actionRootUserDetails = SaveUserDetails;
            dataStream = Observable.FromCoroutine<RootUserDetails>(
                (observer) =>

                GetCall<RootUserDetails>(
                    RootUserDetails,
                    apiCall,
                    observer,
                    actionRootUserDetails,
                    returnCommObj,
                    tokenInfo,
                    oAuthData.debugOn)
                ).Subscribe();
        }

        public void GetProgressDataAttempt(string apiCallDescription, IReturnCommunication returnCommObj, TokenInfo tokenInfo)
        {
            ApiCall apiCall = oAuthData.ReturnApiCallByDescription(apiCallDescription);

            if (apiCall == null)
            {
                Debug.LogWarning("ApiCall " + apiCallDescription + " not exist");
                return;
            }

            actionRootProgressData = SaveProgressData;
            dataStream = Observable.FromCoroutine<RootProgressData>(
                (observer) =>

                GetCall<RootProgressData>(
                    RootProgressData,
                    apiCall,
                    observer,
                    actionRootProgressData,
                    returnCommObj,
                    tokenInfo,
                    oAuthData.debugOn)
                ).Subscribe();
        }

        public void GetLevelDataAttempt(string apiCallDescription, IReturnCommunication returnCommObj, TokenInfo tokenInfo)
        {
            ApiCall apiCall = oAuthData.ReturnApiCallByDescription(apiCallDescription);

            if (apiCall == null)
            {
                Debug.LogWarning("ApiCall " + apiCallDescription + " not exist");
                return;
            }

            actionRootLevelData = SaveLevelData;
            dataStream = Observable.FromCoroutine<RootLevelData>(
                (observer) =>

                GetCall<RootLevelData>(
                    RootLevelData,
                    apiCall,
                    observer,
                    actionRootLevelData,
                    returnCommObj,
                    tokenInfo,
                    oAuthData.debugOn)
                ).Subscribe();
        }
        public void GetOrgSettingsAttempt(string apiCallDescription, IReturnCommunication returnCommObj, TokenInfo tokenInfo)
        {
            ApiCall apiCall = oAuthData.ReturnApiCallByDescription(apiCallDescription);

            if (apiCall == null)
            {
                Debug.LogWarning("ApiCall " + apiCallDescription + " not exist");
                return;
            }

            actionRootOrgSettings = SaveOrgSettings;
            dataStream = Observable.FromCoroutine<RootOrgSettings>(
                        (observer) =>

                        GetCall<RootOrgSettings>(
                            RootOrgSettings,
                            apiCall,
                            observer,
                            actionRootOrgSettings,
                            returnCommObj,
                            tokenInfo,
                            oAuthData.debugOn)
                        ).Subscribe();
        }

        /// <summary>
        /// Same as the other GET attempts, except that lessonId replaces every ### in the URL (see
        /// GetCallVariablePath).
        /// </summary>
        public void GetContentDataByLessonIdAttempt(string apiCallDescription, IReturnCommunication returnCommObj, TokenInfo tokenInfo, string lessonId)
        {
            ApiCall apiCall = oAuthData.ReturnApiCallByDescription(apiCallDescription);

            if (apiCall == null)
            {
                Debug.LogWarning("ApiCall " + apiCallDescription + " not exist");
                return;
            }
            actionLesson = SaveLessonContent;
            dataStream = Observable.FromCoroutine<Lesson>(
                (observer) =>

                GetCallVariablePath<Lesson>(
                    LessonContent,
                    apiCall,
                    observer,
                    actionLesson,
                    returnCommObj,
                    tokenInfo,
                    oAuthData.debugOn,
                    lessonId)
                ).Subscribe();
        }
        public void GetUserDataJsonAttempt(string apiCallDescription, IReturnCommunication returnCommObj, TokenInfo tokenInfo)
        {
            ApiCall apiCall = oAuthData.ReturnApiCallByDescription(apiCallDescription);

            if (apiCall == null)
            {
                Debug.LogWarning("ApiCall " + apiCallDescription + " not exist");
                return;
            }

            actionUserDataJson = SaveUserDataJson;
            dataStream = Observable.FromCoroutine<UserDataJson>(
                (observer) =>

                GetCall<UserDataJson>(
                    UserDataJson,
                    apiCall,
                    observer,
                    actionUserDataJson,
                    returnCommObj,
                    tokenInfo,
                    oAuthData.debugOn)
                ).Subscribe();
        }

        public void GetUserAvatarSettingsAttempt(string apiCallDescription, IReturnCommunication returnCommObj, TokenInfo tokenInfo)
        {
            ApiCall apiCall = oAuthData.ReturnApiCallByDescription(apiCallDescription);

            if (apiCall == null)
            {
                Debug.LogWarning("ApiCall " + apiCallDescription + " not exist");
                return;
            }

            actionUserAvatarSettings = SaveUserAvatarSettings;
            dataStream = Observable.FromCoroutine<UserAvatarSettings>(
                (observer) =>

                GetCall<UserAvatarSettings>(
                    UserAvatarSettings,
                    apiCall,
                    observer,
                    actionUserAvatarSettings,
                    returnCommObj,
                    tokenInfo,
                    oAuthData.debugOn)
                ).Subscribe();
        }

        /// <summary>
        /// The reply goes through the RootLeaderboardData setter, which forwards null when the
        /// decoded root is null.
        /// </summary>
        public void GetLeaderboardDataAttempt(string apiCallDescription, IReturnCommunication returnCommObj, TokenInfo tokenInfo)
        {
            ApiCall apiCall = oAuthData.ReturnApiCallByDescription(apiCallDescription);

            if (apiCall == null)
            {
                Debug.LogWarning("ApiCall " + apiCallDescription + " not exist");
                return;
            }

            actionRootLeaderboardData = SaveLeaderboardData;
            dataStream = Observable.FromCoroutine<RootLeaderboardData>(
                (observer) =>

                GetCall<RootLeaderboardData>(
                    RootLeaderboardData,
                    apiCall,
                    observer,
                    actionRootLeaderboardData,
                    returnCommObj,
                    tokenInfo,
                    oAuthData.debugOn)
                ).Subscribe();
        }

        /// <summary>
        /// Sends no Authorization header and skips decoding: the body text reaches StringJsonResult
        /// unchanged.
        /// </summary>
        public void GetGenericJsonAttempt(string apiCallDescription, IReturnCommunication returnCommObj)
        {
            ApiCall apiCall = oAuthData.ReturnApiCallByDescription(apiCallDescription);

            if (apiCall == null)
            {
                Debug.LogWarning("ApiCall " + apiCallDescription + " not exist");
                return;
            }

            actionStringJson = SaveStringJson;
            dataStream = Observable.FromCoroutine<string>(
                (observer) =>

                GetGenericCall(
                    apiCall,
                    observer,
                    actionStringJson,
                    returnCommObj,
                    oAuthData.debugOn)
                ).Subscribe();
        }

#endregion GetMethods --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- ---

#region PostMethods --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- #region PostMethods

        /// <summary>
        /// Sends rootProgressData as JSON, and the response model starts as the current
        /// RootProgressData. Clearing the delegate and then adding one handler leaves only
        /// SaveProgressData, the same as a plain assignment.
        /// </summary>
        public void PostProgressDataAttempt(string apiCallDescription, IReturnCommunication returnCommObj, TokenInfo tokenInfo, RootProgressData rootProgressData)
        {
            ApiCall apiCall = oAuthData.ReturnApiCallByDescription(apiCallDescription);

            if (apiCall == null)
            {
                Debug.LogWarning("ApiCall " + apiCallDescription + " not exist");
                return;
            }

            actionRootProgressData = null;
            actionRootProgressData += SaveProgressData;
            dataStream = Observable.FromCoroutine<RootProgressData>(
                (observer) =>

                PostCall<RootProgressData, RootProgressData>(
                    RootProgressData,
                    rootProgressData,
                    apiCall,
                    observer,
                    actionRootProgressData,
                    returnCommObj,
                    tokenInfo,
                    oAuthData.debugOn)
                ).Subscribe();
        }

        /// <summary>
        /// Stores rootUserMetadata first so the RootUserMetadata getter, read once for each of the
        /// two arguments, returns it as both the request body and the starting response model.
        /// </summary>
        public void PostUserMetadataAttempt(string apiCallDescription, IReturnCommunication returnCommObj, TokenInfo tokenInfo, RootUserMetadata rootUserMetadata)
        {
            ApiCall apiCall = oAuthData.ReturnApiCallByDescription(apiCallDescription);

            if (apiCall == null)
            {
                Debug.LogWarning("ApiCall " + apiCallDescription + " not exist");
                return;
            }

            _rootUserMetadata = rootUserMetadata;
            actionRootUserMetadata = SaveUserMetadata;
            dataStream = Observable.FromCoroutine<RootUserMetadata>(
                (observer) =>

                PostCall<RootUserMetadata, RootUserMetadata>(
                    RootUserMetadata,
                    RootUserMetadata,
                    apiCall,
                    observer,
                    actionRootUserMetadata,
                    returnCommObj,
                    tokenInfo,
                    oAuthData.debugOn)
                ).Subscribe();
        }

        /// <summary>
        /// Same pattern as PostUserMetadataAttempt for an unwrapped UserMetadata; the reply is
        /// reported through SaveNOROOTUserMetadata.
        /// </summary>
        public void PostNOROOTUserMetadataAttempt(string apiCallDescription, IReturnCommunication returnCommObj, TokenInfo tokenInfo, UserMetadata userMetadata)
        {
            ApiCall apiCall = oAuthData.ReturnApiCallByDescription(apiCallDescription);

            if (apiCall == null)
            {
                Debug.LogWarning("ApiCall " + apiCallDescription + " not exist");
                return;
            }

            _userMetadata = userMetadata;
            actionUserMetadata = SaveNOROOTUserMetadata;
            dataStream = Observable.FromCoroutine<UserMetadata>(
                (observer) =>

                PostCall<UserMetadata, UserMetadata>(
                    UserMetadata,
                    UserMetadata,
                    apiCall,
                    observer,
                    actionUserMetadata,
                    returnCommObj,
                    tokenInfo,
                    oAuthData.debugOn)
                ).Subscribe();
        }

        /// <summary>
        /// Sends rootReport and decodes into rootReportResponse, which is also stored in the
        /// backing field before the call starts. The setter, and with it the callback, runs only
        /// when the reply arrives.
        /// </summary>
        public void PostReportAttempt(string apiCallDescription, IReturnCommunication returnCommObj, TokenInfo tokenInfo, RootReport rootReport, RootReportResponse rootReportResponse)
        {
            ApiCall apiCall = oAuthData.ReturnApiCallByDescription(apiCallDescription);

            if (apiCall == null)
            {
                Debug.LogWarning("ApiCall " + apiCallDescription + " not exist");
                return;
            }

            _rootReportResponse = rootReportResponse;
            actionRootReportResponse = SaveRootReportResponse;
            dataStream = Observable.FromCoroutine<RootReportResponse>(
                (observer) =>

                PostCall<RootReportResponse, RootReport>(
                    rootReportResponse,
                    rootReport,
                    apiCall,
                    observer,
                    actionRootReportResponse,
                    returnCommObj,
                    tokenInfo,
                    oAuthData.debugOn)
                ).Subscribe();
        }

        /// <summary>
        /// A string sendData is posted as it is, and any other type is JSON-serialized (see
        /// PostCall). The reply is decoded as UserDataJson.
        /// </summary>
        public void PostUserDataJsonAttempt<T>(T sendData, string apiCallDescription, IReturnCommunication returnCommObj, TokenInfo tokenInfo)
        {
            ApiCall apiCall = oAuthData.ReturnApiCallByDescription(apiCallDescription);

            if (apiCall == null)
            {
                Debug.LogWarning("ApiCall " + apiCallDescription + " not exist");
                return;
            }

            actionUserDataJson = SaveUserDataJson;
            dataStream = Observable.FromCoroutine<UserDataJson>(
                (observer) =>

                PostCall<UserDataJson, T>(
                    UserDataJson,
                    sendData,
                    apiCall,
                    observer,
                    actionUserDataJson,
                    returnCommObj,
                    tokenInfo,
                    oAuthData.debugOn)
                ).Subscribe();
        }
        /// <summary>
        /// Posts avatar settings but decodes the reply as UserDataJson seeded with userDataJson, so
        /// the receiver hears GetUserDataJson, not GetUserAvatarSettings.
        /// </summary>
        public void PostUserAvatarSettingsAttempt(string apiCallDescription,
                                                  IReturnCommunication returnCommObj,
                                                  TokenInfo tokenInfo,
                                                  UserDataJson userDataJson,
                                                  RootUserAvatarSettings rootUserAvatarSettings)
        {
            ApiCall apiCall = oAuthData.ReturnApiCallByDescription(apiCallDescription);

            if (apiCall == null)
            {
                Debug.LogWarning("ApiCall " + apiCallDescription + " not exist");
                return;
            }

            _userDataJson = userDataJson;
            actionUserDataJson = SaveUserDataJson;
            dataStream = Observable.FromCoroutine<UserDataJson>(
                (observer) =>

                PostCall<UserDataJson, RootUserAvatarSettings>(
                    UserDataJson,
                    rootUserAvatarSettings,
                    apiCall,
                    observer,
                    actionUserDataJson,
                    returnCommObj,
                    tokenInfo,
                    oAuthData.debugOn)
                ).Subscribe();
        }

        /// <summary>
        /// Like PostUserDataJsonAttempt, but the reply is decoded as UserClassCode and reported
        /// through GetUserClassCode.
        /// </summary>
        public void PostUserClassCodeAttempt<T>(T sendData,
                                                string apiCallDescription,
                                                IReturnCommunication returnCommObj,
                                                TokenInfo tokenInfo)
        {
            ApiCall apiCall = oAuthData.ReturnApiCallByDescription(apiCallDescription);

            if (apiCall == null)
            {
                Debug.LogWarning("ApiCall " + apiCallDescription + " not exist");
                return;
            }

            actionUserClassCode = SaveUserClassCode;
            dataStream = Observable.FromCoroutine<UserClassCode>(
                (observer) =>

                PostCall<UserClassCode, T>(
                    UserClassCode,
                    sendData,
                    apiCall,
                    observer,
                    actionUserClassCode,
                    returnCommObj,
                    tokenInfo,
                    oAuthData.debugOn)
                ).Subscribe();
        }
#endregion PostMethods  --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- #region PostMethods

#region NetStatusCalls  --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- #region NetStatusCalls
        /// <summary>
        /// Decides from Application.internetReachability whether to ping at all, then polls a Unity
        /// Ping once per frame until it finishes or exceeds serverSet.maxPingDelay seconds. Every
        /// path turns a PingResult into T with StaticData.ReturnDataModel and invokes action with
        /// the receiver set; the two failure paths also call observer.OnError.
        /// </summary>
        private IEnumerator NetStatusCall<T>(
            T dataModel,
            Action<T> action,
            ServerSet serverSet,
            IObserver<PingResult> observer,
            IReturnCommunication returnCommObj,
            bool allowCarrierDataNetwork,
            bool debugOn)
        {


            bool internetPossiblyAvailable;
            
            // LAN counts as available, carrier data only when allowCarrierDataNetwork is true, and
            // no reachability never does.
            if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                internetPossiblyAvailable = true;
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                internetPossiblyAvailable = allowCarrierDataNetwork;
            }
            else
            {
                internetPossiblyAvailable = false;
            }

            if (internetPossiblyAvailable)
            {
                Debug.Log("Network Reachability OK");
                // Time.time is scaled game time sampled once per frame, so timePassed grows in
                // frame steps and follows Time.timeScale.
                float pingStartTime = UnityEngine.Time.time;
                float timePassed = 0;
                if (debugOn) { Debug.Log("Ping " + serverSet.baseUrl); }
                // The log names baseUrl, but the ping goes to serverSet.ip.
                Ping ping = new Ping(serverSet.ip);

                while (!ping.isDone)
                {
                    timePassed = UnityEngine.Time.time - pingStartTime;

                    // For example, with maxPingDelay 2 and checks at 0.0, 1.1 and 2.05 seconds,
                    // the third check sees 2.05 > 2, reports PingResult(false, 2.05) and stops
                    // with an error. A ping that is already done at the first check reports a
                    // duration of 0.
                    if (timePassed > serverSet.maxPingDelay)
                    {
                        Debug.LogWarning("Ping timeout: " + timePassed.ToString("n3") + " from " + serverSet.baseUrl);
                        PingResult pingResult = new PingResult(false, timePassed);
                        dataModel = StaticData.ReturnDataModel<T, PingResult>(dataModel, pingResult);
                        currentReturnCommObj = returnCommObj;
                        action(dataModel);
                        Exception e = new Exception("No Network Reachability");
                        observer.OnError(e);
                        yield break;
                    }
                    yield return null;
                }

                // Waits one more frame before reporting success. timePassed holds the value from
                // the last loop pass, not the exact completion time.
                yield return null;
                if (debugOn) { Debug.Log("Ping duration: " + timePassed.ToString("n3") + " from " + serverSet.baseUrl); }

                PingResult resultPing = new PingResult(true, timePassed);
                dataModel = StaticData.ReturnDataModel<T, PingResult>(dataModel, resultPing);
                currentReturnCommObj = returnCommObj;
                action(dataModel);
            }
            else
            {
                // The unreachable path reports a zero duration, which tells it apart from a
                // timeout in the PingResult.
                Debug.LogWarning("No Network Reachability");

                PingResult pingResult = new PingResult(false, 0);
                dataModel = StaticData.ReturnDataModel<T, PingResult>(dataModel, pingResult);
                currentReturnCommObj = returnCommObj;
                action(dataModel);

                Exception ex = new Exception("No Network Reachability");
                observer.OnError(ex);
            }
            observer.OnCompleted();
        }

#endregion NetStatusCalls --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- ---

#region Server Call --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- ---
        /// <summary>
        /// Obtains a token with HTTP Basic authentication: the client_id and client_secret header
        /// values are joined by a colon, UTF-8 encoded and then Base64 encoded. The parameters go
        /// as form fields, and the reply is decoded into TokenInfo.
        /// </summary>
        private IEnumerator AccessTokenPostCall<T>(T dataModel,
                                                   ApiCall apiCall,
                                                   IObserver<TokenInfo> observer,
                                                   Action<T> returnAction,
                                                   IReturnCommunication returnCommObj,
                                                   bool debugOn)
        {

            var plainTextBytes = Encoding.UTF8.GetBytes(apiCall.ReturnHeaderValueByKey("client_id") + ":" + apiCall.ReturnHeaderValueByKey("client_secret"));
            var encoded = Convert.ToBase64String(plainTextBytes);

            // UnityWebRequest.Post with a dictionary sends a form body built from every ApiCall
            // parameter. The using declaration disposes the request when the coroutine ends.
            using var uwr = UnityWebRequest.Post(apiCall.ReturnFullUrl(), ReturnFormFields(apiCall));

            uwr.SetRequestHeader("Authorization", "Basic " + encoded);

            if (debugOn)
            {
                string parameterString = string.Empty;
                foreach (Parameter parameter in apiCall.parameters)
                {
                    // Values of parameters described as password or client_secret are masked in
                    // the log.
                    bool isSecret = parameter.description == "password" || parameter.description == "client_secret";
                    parameterString += " " + parameter.description + " " + (isSecret ? "***" : parameter.value);
                }
                Debug.Log("POST " + uwr.url + parameterString);
            }

            var startTime = UnityEngine.Time.time;
            yield return uwr.SendWebRequest();
            float callDuration = UnityEngine.Time.time - startTime;

            if (debugOn) { Debug.Log("Call duration: " + callDuration.ToString("n3")); }

            // The receiver is set only after the response arrives, so the setters it triggers see
            // it during this synchronous delivery.
            currentReturnCommObj = returnCommObj;

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log(uwr.downloadHandler.text);
                Debug.Log(uwr.error);
                // On failure the unchanged dataModel, which is null when started from
                // GetAccessToken, still goes to returnAction, so the receiver gets a callback. The
                // GET and POST coroutines only signal OnError instead.
                returnAction(dataModel);
                Exception ex = new Exception(uwr.error);
                observer.OnError(ex);
            }
            else
            {
                dataModel = StaticData.ReturnResponseData(dataModel, uwr, debugOn);
                returnAction(dataModel);
            }

            currentReturnCommObj = null;
            observer.OnCompleted();
        }

        /// <summary>
        /// Bearer GET that needs a non-null tokenInfo, because its access_token is read when the
        /// header is built. A successful body is decoded by StaticData.ReturnResponseData and
        /// passed to returnAction. A network or HTTP error only logs the body and error and calls
        /// OnError, so no result method runs.
        /// </summary>
        private IEnumerator GetCall<T>(T dataModel,
                                       ApiCall apiCall,
                                       IObserver<T> observer,
                                       Action<T> returnAction,
                                       IReturnCommunication returnCommObj,
                                       TokenInfo tokenInfo,
                                       bool debugOn)
        {

            using var uwr = UnityWebRequest.Get(apiCall.ReturnFullUrl());
            uwr.SetRequestHeader("Authorization", "Bearer " + tokenInfo.access_token);

            if (debugOn)
            {
                string parameterString = string.Empty;
                foreach (Parameter parameter in apiCall.parameters)
                {
                    parameterString += " " + parameter.description + " " + parameter.value;
                }
                Debug.Log("GET " + uwr.url + parameterString);
            }

            var startTime = UnityEngine.Time.time;
            yield return uwr.SendWebRequest();
            float callDuration = UnityEngine.Time.time - startTime;


            if (debugOn) { Debug.Log("Call duration: " + callDuration.ToString("n3")); }

            currentReturnCommObj = returnCommObj;

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log(uwr.downloadHandler.text);
                Debug.Log(uwr.error);
                Exception ex = new Exception(uwr.error);
                observer.OnError(ex);
            }
            else
            {
                dataModel = StaticData.ReturnResponseData(dataModel, uwr, debugOn);
                returnAction(dataModel);
                // This extra yield suspends the coroutine once more before the receiver is
                // cleared, so currentReturnCommObj stays set across that step.
                yield return dataModel;
            }

            currentReturnCommObj = null;
            observer.OnCompleted();
        }

        private IEnumerator GetCallVariablePath<T>(T dataModel,
                                               ApiCall apiCall,
                                               IObserver<T> observer,
                                               Action<T> returnAction,
                                               IReturnCommunication returnCommObj,
                                               TokenInfo tokenInfo,
                                               bool debugOn,
                                               string pathVariable)
        {

            // string.Replace swaps every ### in the full URL. For example, a path ending
            // lessons/###/content with pathVariable 42 becomes lessons/42/content.
            using var uwr = UnityWebRequest.Get(apiCall.ReturnFullUrl().Replace("###", pathVariable));
            uwr.SetRequestHeader("Authorization", "Bearer " + tokenInfo.access_token);

            if (debugOn)
            {
                string parameterString = string.Empty;
                foreach (Parameter parameter in apiCall.parameters)
                {
                    parameterString += " " + parameter.description + " " + parameter.value;
                }
                Debug.Log("GET " + uwr.url + parameterString);
            }

            var startTime = UnityEngine.Time.time;
            yield return uwr.SendWebRequest();
            float callDuration = UnityEngine.Time.time - startTime;


            if (debugOn) { Debug.Log("Call duration: " + callDuration.ToString("n3")); }

            currentReturnCommObj = returnCommObj;

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log(uwr.downloadHandler.text);
                Debug.Log(uwr.error);
                Exception ex = new Exception(uwr.error);
                observer.OnError(ex);
            }
            else
            {
                dataModel = StaticData.ReturnResponseData(dataModel, uwr, debugOn);
                returnAction(dataModel);
                yield return dataModel;
            }

            currentReturnCommObj = null;
            observer.OnCompleted();
        }

        /// <summary>
        /// Same flow as GetCall but with no Authorization header and no decoding; the download
        /// handler text goes straight to returnAction.
        /// </summary>
        private IEnumerator GetGenericCall(
                                       ApiCall apiCall,
                                       IObserver<string> observer,
                                       Action<string> returnAction,
                                       IReturnCommunication returnCommObj,
                                       bool debugOn)
        {

            using var uwr = UnityWebRequest.Get(apiCall.ReturnFullUrl());

            if (debugOn)
            {
                string parameterString = string.Empty;
                foreach (Parameter parameter in apiCall.parameters)
                {
                    parameterString += " " + parameter.description + " " + parameter.value;
                }
                Debug.Log("GET " + uwr.url + parameterString);
            }

            var startTime = UnityEngine.Time.time;
            yield return uwr.SendWebRequest();
            float callDuration = UnityEngine.Time.time - startTime;


            if (debugOn) { Debug.Log("Call duration: " + callDuration.ToString("n3")); }

            currentReturnCommObj = returnCommObj;

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log(uwr.downloadHandler.text);
                Debug.Log(uwr.error);
                Exception ex = new Exception(uwr.error);
                observer.OnError(ex);
            }
            else
            {
                // The action receives the raw text even when it is empty.
                returnAction(uwr.downloadHandler.text);
            }

            currentReturnCommObj = null;
            observer.OnCompleted();
        }
        /// <summary>
        /// Builds a JSON POST body, sends it with the bearer token and decodes the reply into T,
        /// starting from dataResponseModel.
        /// </summary>
        private IEnumerator PostCall<T, T2>(T dataResponseModel,
                                            T2 dataSendModel,
                                            ApiCall apiCall,
                                            IObserver<T> observer,
                                            Action<T> returnAction,
                                            IReturnCommunication returnCommObj,
                                            TokenInfo tokenInfo,
                                            bool debugOn)
        {

            string postData = string.Empty;

            // A string body is sent unchanged, and any other object is serialized with Json.NET.
            // With no send model, the response model itself is serialized and sent.
            if (dataSendModel != null)
            {
                if (dataSendModel.GetType() == typeof(string))
                {
                    postData = dataSendModel.ToString();
                }
                else
                {
                    postData = JsonConvert.SerializeObject(dataSendModel);
                }
            }
            else
            {
                postData = JsonConvert.SerializeObject(dataResponseModel);
            }

            byte[] bytePostData = System.Text.Encoding.UTF8.GetBytes(postData);
            // UnityWebRequest.Put attaches the bytes as a raw upload body. Switching the method to
            // POST keeps that raw JSON body instead of the form encoding UnityWebRequest.Post
            // would apply.
            using var uwr = UnityWebRequest.Put(apiCall.ReturnFullUrl(), bytePostData);
            uwr.method = "POST";
            uwr.SetRequestHeader("Authorization", "Bearer " + tokenInfo.access_token);
            uwr.SetRequestHeader("Content-Type", "application/json");

            if (debugOn)
            {
                string parameterString = string.Empty;
                foreach (Parameter parameter in apiCall.parameters)
                {
                    parameterString += " " + parameter.description + " " + parameter.value;
                }

                Debug.Log("POST " + uwr.url + parameterString);
                Debug.Log(postData);
            }

            var startTime = UnityEngine.Time.time;
            yield return uwr.SendWebRequest();
            float callDuration = UnityEngine.Time.time - startTime;

            if (debugOn) { Debug.Log("Call duration: " + callDuration.ToString("n3")); }

            currentReturnCommObj = returnCommObj;

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log(uwr.downloadHandler.text);
                Debug.Log(uwr.error);
                Exception ex = new Exception(uwr.error);
                observer.OnError(ex);
            }
            else
            {
                dataResponseModel = StaticData.ReturnResponseData<T>(dataResponseModel, uwr, debugOn);
                returnAction(dataResponseModel);
            }

            currentReturnCommObj = null;
            observer.OnCompleted();
        }

#endregion Server Call --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- #region Server Call

        /// <summary>
        /// Each Save method routes a coroutine result into its property, and the property setter
        /// does the forwarding to the receiver.
        /// </summary>
        private void SaveTokenInfo(TokenInfo tokenInfo)
        {
            TokenInfo = tokenInfo;
        }

        /// <summary>
        /// Returns the cached token. It is null after ClearData, at the start of GetAccessToken and
        /// after a failed token request.
        /// </summary>
        public TokenInfo ReturnTokenInfo()
        {
            return TokenInfo;
        }

        private void SaveUserDetails(RootUserDetails rootUserDetails)
        {
            RootUserDetails = rootUserDetails;
        }

        private void SaveProgressData(RootProgressData rootProgressData)
        {
            RootProgressData = rootProgressData;
        }

        private void SaveUserMetadata(RootUserMetadata rootUserMetadata)
        {
            RootUserMetadata = rootUserMetadata;
        }

        private void SaveLevelData(RootLevelData rootLevelData)
        {
            RootLevelData = rootLevelData;
        }

        private void SaveNOROOTUserMetadata(UserMetadata userMetadata)
        {
            UserMetadata = userMetadata;
        }

        private void SaveOrgSettings(RootOrgSettings roorOrgSettings)
        {
            RootOrgSettings = roorOrgSettings;
        }

        private void SaveRootReportResponse(RootReportResponse rootReportResponse)
        {
            RootReportResponse = rootReportResponse;
        }

        private void SaveLessonContent(Lesson lessonContent)
        {
            LessonContent = lessonContent;
        }

        private void SaveUserDataJson(UserDataJson userDataJson)
        {
            UserDataJson = userDataJson;
        }

        private void SaveUserAvatarSettings(UserAvatarSettings userAvatarSettings)
        {
            UserAvatarSettings = userAvatarSettings;
        }

        private void SaveUserClassCode(UserClassCode userClassCode)
        {
            UserClassCode = userClassCode;
        }

        private void SaveLeaderboardData(RootLeaderboardData rootLeaderboardData)
        {
            RootLeaderboardData = rootLeaderboardData;
        }

        private void SaveNetStatus(PingResult pingResult)
        {
            PingResult = pingResult;
        }

        private void SaveStringJson(string stringJson)
        {
            StringJson = stringJson;
        }

        /// <summary>
        /// Drops the receiver so later setter writes do not call back. It is the only reset for the
        /// receiver that NetStatusCall leaves in place.
        /// </summary>
        public void ClearCurrentReturnCommObj()
        {
            currentReturnCommObj = null;
        }

        /// <summary>
        /// Maps each parameter description to its value for the form body. Dictionary.Add throws
        /// ArgumentException when two parameters share a description, and with no parameters the
        /// form is empty.
        /// </summary>
        private Dictionary<string, string> ReturnFormFields(ApiCall apiCall)
        {
            Dictionary<String, String> formFields = new Dictionary<string, string>();
            foreach (Parameter parameter in apiCall.parameters)
            {
                formFields.Add(parameter.description, parameter.value);
            }
            return formFields;
        }
    }
}
