/*
 * Test client that signs in through CommManager with a password grant. Once a non-empty access
 * token arrives, it stores the token and requests the user details. The token callback saves
 * tokenInfo before asking for details, because the details callback logs the token from that
 * field.
 */
using Template.Client;
using Template.Helpers;
using UnityEngine;
using Zenject;

/// <summary>
/// Dependency Injection Script that allows network communication calls 
/// with the containers utilized for host calls, authentication and authorization,
/// json parsing, and token management.
/// </summary>
/// <remarks>
/// An example OAuth call is displayed in Start method.
/// </remarks>
namespace Template.Helpers
{
    public class TestComms : Comm
    {
        private TokenInfo tokenInfo;
        private CommManager commManager;

        [Inject]
        public void Construct(CommManager commManager)
        {
            this.commManager = commManager;
        }

        public override void Start()
        {
            base.Start();

            // Passes this object to CommManager, together with the grant type and a fixed
            // identification, to begin the chain.
            commManager.GetAccessToken(this, AccessGrantType.Password, new Identification("info","12345"));
        }


        public override void LoginUserResult(TokenInfo tokenInfo)
        {
            base.LoginUserResult(tokenInfo);
            this.tokenInfo = tokenInfo;
            
            Debug.Log(tokenInfo.access_token);

            // An empty token ends the sequence here, so no details request is sent without one.
            if (!string.IsNullOrEmpty(tokenInfo.access_token))
            {
                commManager.SetAccessToken(tokenInfo);
                
                commManager.oAuthCalls.GetUserDetailsAttempt("GET_UserDetails", this, tokenInfo);
            }
        }

        public override void GetUserDetailsResult(UserDetails userDetails)
        {
            Debug.Log(userDetails.id + ", access_token: " + tokenInfo.access_token);
        }
    }
}
