/*
 * OAuth token response fields. The one-argument constructor fills only access_token, leaving
 * refresh_token, scope and expires_in at their defaults.
 */
using System;

namespace Template.Client
{
    [Serializable]
    public class TokenInfo
    {
        public string access_token;
        public string refresh_token;
        public int expires_in;
        public string scope;

        public TokenInfo() {}

        public TokenInfo(string access_token)
        {
            this.access_token = access_token;
        }
    }
}
