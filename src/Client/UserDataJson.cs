/*
 * One stored user data record, holding a text, integer or long value with a type label. Both dates
 * are read and written through DateTimeConverter.
 */
using System;
using Newtonsoft.Json;
using Template.Helpers;

namespace Template.Client
{
    [Serializable]
    public class UserDataJson
    {
        public int id;
        public int userId;
        public string username;
        public string email;
        public string userDataType;
        public string dataText;
        public int dataInt;
        public long dataLong;
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime dateInserted;
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime dateUpdated;
        public bool deleted;
    }
}
