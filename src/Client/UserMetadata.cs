/*
 * Profile subset sent as user metadata, either built from UserDetails or read from JSON.
 * RootUserMetadata wraps it, and the root's UserDetails constructor builds the metadata in one
 * step.
 */
using System;
using Newtonsoft.Json;
using Template.Helpers;

namespace Template.Client
{
    public class UserMetadata
    {
        public int id;
        public int userId;
        public string email;
        public string username;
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

        /// <summary>
        /// The parameterless constructor lets Json.NET create the object before filling its fields.
        /// </summary>
        public UserMetadata()
        {
            
        }

        /// <summary>
        /// Copies every field except phone, first and last name, both tenant ids, photo id,
        /// timezone and the four account flags. Strings are shared by reference, and DateTime
        /// values are copied. A null userDetails throws on the first read, and a field added to
        /// both classes needs a line here too.
        /// </summary>
        public UserMetadata(UserDetails userDetails)
        {
            this.id = userDetails.id;
            this.userId = userDetails.userId;                                       
            this.email = userDetails.email;         
            this.username = userDetails.username;   
            this.level = userDetails.level;         
            this.gender = userDetails.gender;
            this.birthDate = userDetails.birthDate;
            this.playerProfileImageURL = userDetails.playerProfileImageURL;
            this.classCode = userDetails.classCode;                                   
            this.joinedDate = userDetails.joinedDate;                       
            this.expireDate = userDetails.expireDate;
            this.newPlayer = userDetails.newPlayer; 
            this.notes = userDetails.notes;         
            this.daysLeft = userDetails.daysLeft;   
        }
    }
    
    [Serializable]
    public class RootUserMetadata
    {
        public UserMetadata userMetadata;

        public RootUserMetadata() 
        {
            
        }

        public RootUserMetadata(UserMetadata userMetadata)
        {
            this.userMetadata = userMetadata;
        }

        public RootUserMetadata(UserDetails userDetails)
        {
            this.userMetadata = new UserMetadata(userDetails);
        }
    }
}
