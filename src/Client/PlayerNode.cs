/*
 * A player standing on a node of the level map; the server's level data lists them per node with
 * their avatar.
 */
using System;

namespace Template.Client
{
    public class PlayerNode
    {
        [Serializable]
        public class Settings
        {
            public int userId;
            public UserAvatarSettings userAvatarSettings;
        }
    }
}
