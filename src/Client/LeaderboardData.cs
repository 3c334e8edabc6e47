/*
 * Leaderboard response shape: a root wrapper around a list of users, each with a username, final
 * score and avatar id.
 */
using System;
using System.Collections.Generic;

namespace Template.Client
{
    public class RootLeaderboardData
    {
        public LeaderboardData leaderboardData = new LeaderboardData();
    }

    [Serializable]
    public class LeaderboardData
    {
        public List<UserLeadData> users = new List<UserLeadData>();
    }

    [Serializable]
    public class UserLeadData
    {
        public string username;
        public int finalScore;
        public int avatarId;
    }
}
