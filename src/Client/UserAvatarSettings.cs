/*
 * Ids of a player's chosen avatar and background colour, with a root wrapper that nests them under
 * userAvatarSettings.
 */
using System;

namespace Template.Client
{
	[Serializable]
    public class UserAvatarSettings
    {
        public int avatarId;
        public int backColorId;

        public UserAvatarSettings()
        {
        }
        
        public UserAvatarSettings(int avatarId, int backColorId)
        {
            this.avatarId = avatarId;
            this.backColorId = backColorId;
        }
    }
    
    [Serializable]
    public class RootUserAvatarSettings
    {
        public UserAvatarSettings userAvatarSettings;

        public RootUserAvatarSettings()
        {
            
        }

        public RootUserAvatarSettings(UserAvatarSettings userAvatarSettings)
        {
            // Stores what Helpers.Tools.CloneJson returns for the argument instead of the argument
            // itself.
            this.userAvatarSettings = Helpers.Tools.CloneJson(userAvatarSettings);
        }
    }
}
