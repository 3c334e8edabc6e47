/*
 * Pairs the user's saved record with progress data and reports whether the player is one node
 * short of finishing.
 */
using System;
using System.Linq;
using Template.Client;
using Template.Helpers;

namespace Template.Nordemex {
    [Serializable]
    public class UserSavedData
    {
        public UserSaveJson             userSaveJson = new UserSaveJson();
        public ProgressData             progressData = new ProgressData();

        public UserSavedData()
        { }

        public UserSavedData(UserSaveJson userSaveJson, ProgressData progressData)
        {
            this.userSaveJson = Tools.CloneJson<UserSaveJson>(userSaveJson);
            this.progressData = Tools.CloneJson<ProgressData>(progressData);
        }

        public bool LastLevelForCompletion()
        {
            // Node states are strings compared against enum names, so both completed and
            // completedPerfect count.
            int nodeComplete = progressData.nodes.Where(item => item.nodeState == UnitStatus.completed.ToString() 
                                                             || item.nodeState == UnitStatus.completedPerfect.ToString()).ToList().Count;
            // True only when exactly one node is not completed: 5 nodes with 4 done gives true,
            // all 5 done gives false, and an empty list gives false.
            return nodeComplete == (progressData.nodes.Count - 1);
        }
    }
}
