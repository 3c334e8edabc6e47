using Host;
using Template.Nordemex;
using Zenject;
using Xunit;

namespace Game.Tests
{
    public class HostTests : GameTest
    {
        [Fact]
        public void SceneContainerResolvesEveryBindingAndInitLeadsToLogin()
        {
            GameHost host = new GameHost();
            host.Build();

            foreach (BindingId binding in host.sceneContainer.AllContracts)
            {
                Assert.NotNull(host.sceneContainer.ResolveId(binding.Type, binding.Identifier));
            }
            // The shipped settings use the login manager: init loads the game settings and hands on to login
            Assert.Equal(SceneStates.login, host.sceneContainer.Resolve<SceneStateManager>().CurrentState);
            Assert.Equal(120, host.RunFrames(120));
        }
    }
}
