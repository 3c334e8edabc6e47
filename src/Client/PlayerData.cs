/*
 * Holds the signed-in player's state: credentials, chosen avatar and background colour, progress
 * and user details. Each setter replaces its part as a whole.
 */
using System;

namespace Template.Client
{
    [Serializable]
    public class PlayerData
    {
        public Identification identification;
        public AvatarOptions.Avatar avatar;
        public AvatarOptions.Avatar backColor;
        public ProgressData progressData = new ProgressData();
        public UserDetails userDetails = new UserDetails();

        public void SetLoginData(Identification identification)
        {
            this.identification = identification;
        }

        /// <summary>
        /// Takes only userDetails and progressData from the other instance, sharing its objects
        /// rather than copying them; identification and the avatar choices stay as they were.
        /// </summary>
        public void SetPlayerData(PlayerData playerData)
        {
            userDetails = playerData.userDetails;
            progressData = playerData.progressData;
        }

        public void SetUserDetails(UserDetails userDetails)
        {
            this.userDetails = userDetails;
        }

        public void SetPlayerAvatar(AvatarOptions.Avatar avatar, AvatarOptions.Avatar backColor)
        {
            this.avatar = avatar;
            this.backColor = backColor;
        }

        public void SetProgressData(ProgressData progressData)
        {
            this.progressData = progressData;
        }

        public void ResetData()
        {
            // Avatar and backColor are not cleared, and progressData and userDetails become null
            // rather than empty, so readers must check for null after a reset.
            this.identification = null;
            this.progressData = null;
            this.userDetails = null;
        }
    }
}
