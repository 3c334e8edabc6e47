/*
 * Full user profile as returned by the server: account, tenant and status flags, plus game fields
 * such as level, class code and days left. Dates are converted by DateTimeConverter.
 * RootUserDetails nests the profile under a userDetails member, and UserMetadata copies a subset
 * from it.
 */
using System;
using Newtonsoft.Json;
using Template.Helpers;

namespace Template.Client
{
    /// <summary>
    /// Unlike most models here it carries no [Serializable], so Unity's serializer skips it, while
    /// Json.NET still reads and writes it.
    /// </summary>
    public class UserDetails
    {
        public string username;
        public string email;
        public string phone;
        public string firstName;
        public string lastName;
        public int orgTenantId;
        public int tenantId;
        public string photoId;
        public string timezone;
        public int id;
        public bool accountNonExpired;
        public bool accountNonLocked;
        public bool credentialsNonExpired;
        public bool enabled;
        public int userId;
        public int level;
        public string gender;
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime birthDate;
        public string playerProfileImageURL;
        public string classCode;
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime joinedDate;
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime expireDate;
        public bool newPlayer;
        public string notes;
        public int daysLeft;
    }

    [Serializable]
    public class RootUserDetails
    {
        public UserDetails userDetails;

        public RootUserDetails()
        {
            
        }
        
        public RootUserDetails(UserDetails userDetails)
        {
            this.userDetails = userDetails;
        }
    }
}
