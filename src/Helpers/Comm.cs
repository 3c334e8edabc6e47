/*
 * Implements every IReturnCommunication callback as an empty virtual method, so a subclass
 * overrides only the results it needs and ignores the rest. CommManager passes such objects to
 * OAuthCalls and calls LoginUserResult directly on the offline dummy login path. Any callback left
 * unoverridden does nothing when called.
 */
using UnityEngine;
using Template.Client;

namespace Template.Helpers
{
    public class Comm: IReturnCommunication
    {
        public Comm(){}

        public virtual void Start(){}

        /// <summary>
        /// Receives null when a login fails, as in CommManager.GetDummyAccessToken, so overrides
        /// should check for null.
        /// </summary>
        public virtual void LoginUserResult(TokenInfo tokenInfo){}

        public virtual void GetUserDetailsResult(UserDetails userDetails){}

        public virtual void GetProgressDataResult(ProgressData progressData){}

        public virtual void GetUserMetadataResult(UserMetadata userMetadata){}

        public virtual void GetLevelDataResult(LevelData LevelData){}

        public virtual void GetOrgSettingsResult(OrgSettings orgSettings){}

        public virtual void PostReportResult(ReportResponse reportResponse){}

        public virtual void GetLessonDataResult(Lesson lesson){}

        public virtual void GetUserDataJson(UserDataJson userDataJson){}

        public virtual void GetUserAvatarSettings(UserAvatarSettings userAvatarSettings){}

        public virtual void GetUserClassCode(UserClassCode userClassCode){}

        public virtual void GetLeaderboardDataResult(LeaderboardData leaderboardData){}

        public virtual void StringJsonResult(string json){}

        public virtual void LoginOnline(bool success){}

        public virtual void NetStatusResult(PingResult pingResult){}


    }
}
