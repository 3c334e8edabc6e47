/*
 * List of configured API calls, looked up by description.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Template.Client
{
    [Serializable]
    public class OAuthData
    {
	    public bool debugOn;
        public List<ApiCall> apiCalls = new List<ApiCall>();

        private ServerSet serverSet;

        /// <summary>
        /// Must run before ReturnApiCallByDescription, which reads serverSet.baseUrl whenever a
        /// call matches.
        /// </summary>
        public void Init(ServerSet serverSet)
        {
            this.serverSet = serverSet;
        }
        
        public ApiCall ReturnApiCallByDescription(string description)
        {
            // Each lookup recomputes the matched call's full URL from the current base URL.
            ApiCall _apiCall = apiCalls.FirstOrDefault(apicall => apicall.description == description);

            if (_apiCall != null)
            {
                _apiCall.SetFullUrl(serverSet.baseUrl);
            }

            return _apiCall;
        }
    }
}
