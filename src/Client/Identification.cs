/*
 * Sign-in credentials with a slot for the token they produced.
 */
using System;

namespace Template.Client
{
	[Serializable]
    public class Identification
    {
        public string username;
        public string password;

        public TokenInfo tokenInfo;

        public Identification() {}

        public Identification(string username, string password)
        {
            this.username = username;
            this.password = password;
        }

        /// <summary>
        /// Copies only username and password, so the copy's tokenInfo stays null.
        /// </summary>
        public Identification(Identification identification)
        {
            username = identification.username;
            password = identification.password;
        }

        
        /// <summary>
        /// Compares username and password by value and ignores tokenInfo. It overloads rather than
        /// overrides object.Equals, so collections and == do not use it.
        /// </summary>
        public bool Equals(Identification identification)
        {
	        return username == identification.username && password == identification.password;
        }
    }
}
