/*
 * Callback contract for results returned by client requests. An implementer receives each result
 * through its matching method, as a typed object, a raw JSON string, a success flag or a ping
 * result.
 */
using Template.Client;
using Template.Nordemex;


using UnityEngine;
using UnityEngine.UI;

namespace Template.Helpers
{
  public interface IReturnCommunication
  {
    void LoginUserResult(TokenInfo tokenInfo);
    void GetUserDetailsResult(UserDetails userDetails);
    void GetProgressDataResult(ProgressData progressData);
    void GetUserMetadataResult(UserMetadata userMetadata);
    void GetLevelDataResult(LevelData LevelData);
    void GetOrgSettingsResult(OrgSettings orgSettings);
    void PostReportResult(ReportResponse reportResponse);
    void GetLessonDataResult(Lesson lesson);
    void GetUserDataJson(UserDataJson userDataJson);
    void GetUserAvatarSettings(UserAvatarSettings userAvatarSettings);
    void GetUserClassCode(UserClassCode userClassCode);
    void GetLeaderboardDataResult(LeaderboardData leaderboardData);
    /// <summary>
    /// Receives the response as an unparsed string, so any parsing is left to the implementer.
    /// </summary>
    void StringJsonResult(string stringJson);
    /// <summary>
    /// Reports only whether the online login succeeded, with no token or details.
    /// </summary>
    void LoginOnline(bool success);
    void NetStatusResult(PingResult pingResult);
  }
}
