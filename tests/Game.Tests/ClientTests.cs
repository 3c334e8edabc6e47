using Template.Client;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ClientTests : GameTest
    {
        static CommManager.Settings ShippedCommSettings()
        {
            return Resources.Load<ProjectSettingsInstaller>("Installers/Client/ProjectSettingsInstaller").commManagerSettings;
        }

        [Fact]
        public void ApiCallUrlJoinsTheSelectedServerAndTheOverrideWins()
        {
            CommManager.Settings settings = ShippedCommSettings();
            settings.oAuthData.Init(settings.ReturnSelectedServerSet());

            ApiCall token = settings.oAuthData.ReturnApiCallByDescription("POST_UserAccessToken");
            Assert.Equal("http://127.0.0.1:5080/" + token.uri, token.ReturnFullUrl());

            token.overrideUrl = "http://127.0.0.1:9/token";
            token.SetFullUrl(settings.ReturnSelectedServerSet().baseUrl);
            Assert.Equal("http://127.0.0.1:9/token", token.ReturnFullUrl());
        }
    }
}
