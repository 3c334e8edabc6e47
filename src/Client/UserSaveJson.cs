/*
 * Game save payload: score, final score, status and result text, intro flag, mentor and avatar id.
 * RootUserSaveJson wraps it under userSaveJson.
 */
using System;

namespace Template.Client
{
	[Serializable]
    public class RootUserSaveJson
    {
        /// <summary>
        /// Starts as an empty save, so the parameterless constructor leaves a save object ready to
        /// fill.
        /// </summary>
        public UserSaveJson userSaveJson = new UserSaveJson();
        
        public RootUserSaveJson()
        {
            
        }

        public RootUserSaveJson(UserSaveJson userSaveJson)
        {
            // Stores the result of Helpers.Tools.CloneJson for the argument rather than the
            // argument itself.
            this.userSaveJson = Helpers.Tools.CloneJson(userSaveJson);
        }
    }
    
    [Serializable]
    public class UserSaveJson
    {
        public int score;
        public int finalScore;
        public string gameStatus;
        public string gameResult;
        public bool showIntro;
        public string mentor;
        public int avatarId;

        public UserSaveJson()
        {
        }

        public UserSaveJson(int score, int finalScore, string gameStatus, string gameResult, bool showIntro, string mentor, int avatarId)
        {
            this.score = score;
            this.finalScore = finalScore;
            this.gameStatus = gameStatus;
            this.gameResult = gameResult;
            this.showIntro = showIntro;
            this.mentor = mentor;
            this.avatarId = avatarId;
        }
    }
}
