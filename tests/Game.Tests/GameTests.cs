using System.Linq;
using Host;
using Template.Helpers;
using Template.Nordemex;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Dialogues, leaderboard, language choice and scene states (Template.Nordemex).
    /// </summary>
    public class GameTests : GameTest
    {
        [Fact]
        public void DialogueSetsFollowTheScoreBandAndTheMentor()
        {
            GameHost host = Scene.Build();
            var dialogueManager = host.sceneContainer.Resolve<DialogueManager>();
            var mentorManager = host.sceneContainer.Resolve<MentorManager>();

            foreach (string band in new[] { "low", "medium", "high" })
            {
                Assert.Equal("task-completed-" + band, dialogueManager.ReturnTaskCompletedDialogueSet(band).description);
            }
            mentorManager.SelectMentor("Leo");
            DialogueSet intro = dialogueManager.ReturnUnitIntroDialogueSet("101", mentorManager.ReturnCurrentMentorSet().name);
            Assert.Equal("dlg-unit-intro-101-leo", intro.lines[0].localeKey);
            Assert.Null(dialogueManager.ReturnUnitIntroDialogueSet("999", "Leo"));
        }

        [Fact]
        public void LeaderboardShowsOneItemPerUserOfTheOfflineLeaderboard()
        {
            GameHost host = Scene.Build();
            var leaderboardPanel = host.sceneContainer.Resolve<LeaderboardPanel>();
            var menu = host.sceneContainer.Resolve<SceneStateMenu>();

            menu.LeaderboardButtonClicked();
            menu.LeaderboardButtonClicked();

            // Data/Dummy/leaderboardData holds three users; the second click cleared the first items
            Assert.Equal(3, leaderboardPanel.leaderboardItems.Count);
            Assert.True(leaderboardPanel.gameObject.activeSelf);
        }

        [Fact]
        public void ChoosingALanguageSwitchesTheTextsAndTellsTheState()
        {
            GameHost host = Scene.Build(h => h.sceneStateSettingsInstaller.sceneStateLoginSettings.debugOn = true);
            var languagePanel = host.sceneContainer.Resolve<LanguagePanel>();
            var localization = host.sceneContainer.Resolve<Localization>();

            languagePanel.ShowPanel(true);
            Assert.Equal(new[] { "en", "es" }, languagePanel.languageItems.Select(item => item.languageCode));
            string output = Scene.Output(() => languagePanel.languageItems[1].ButtonClicked());

            Assert.Equal("Verdadero", localization.Txt("true"));
            Assert.False(languagePanel.gameObject.activeSelf);
            Assert.Contains("LanguageSelected", output);
        }

        [Fact]
        public void EachSceneStateHasItsHandlerInTheList()
        {
            GameHost host = Scene.Build();
            var sceneStateManager = host.sceneContainer.Resolve<SceneStateManager>();
            ISceneState[] handlers = { host.sceneContainer.Resolve<SceneStateMenu>(), host.sceneContainer.Resolve<SceneStateLevelSelection>(),
                host.sceneContainer.Resolve<SceneStatePlay>(), host.sceneContainer.Resolve<SceneStateOptions>(), host.sceneContainer.Resolve<SceneStateResults>() };
            // As an offline login leaves it
            var loginManager = host.sceneContainer.Resolve<LoginManager>();
            loginManager.activeUsername = "ana";
            loginManager.SetActiveUser("ana");

            for (var state = SceneStates.menu; state <= SceneStates.results; state++)
            {
                // A state's panels are scene objects the host leaves unwired: their exceptions are the engine's to log
                try { sceneStateManager.ChangeState(state); } catch (System.NullReferenceException) { }
                Assert.Same(handlers[state - SceneStates.menu], sceneStateManager.currentStateHandler);
            }
        }

        [Fact]
        public void WithoutTheLoginManagerInitGoesToLevelSelection()
        {
            GameHost host = Scene.Build(h => h.gameSettingsInstaller.gameSettings.gameManagerSettings.useLoginManager = false);

            Assert.Equal(SceneStates.levelSelection, host.sceneContainer.Resolve<SceneStateManager>().CurrentState);
        }
    }
}
