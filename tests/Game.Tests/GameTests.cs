/*
 * Checks the dialogue, leaderboard and language pieces of the scene, each on a freshly built host
 * whose scene container supplies the managers and panels under test. Dialogue sets are looked up
 * by score band or by unit id and mentor name, the leaderboard fills from offline data through the
 * menu's button, and the language panel, once shown, switches the localization and reports the
 * choice on the console.
 */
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

            // Each score band maps to a set whose description is the band name after a fixed
            // prefix.
            foreach (string band in new[] { "low", "medium", "high" })
            {
                Assert.Equal("task-completed-" + band, dialogueManager.ReturnTaskCompletedDialogueSet(band).description);
            }
            // A mentor is selected first because the unit intro lookup takes the current mentor
            // set's name; an unknown unit id gives null instead of a set.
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
            // The panel is still active after the second click, so the button does not hide it
            // again.
            Assert.True(leaderboardPanel.gameObject.activeSelf);
        }

        [Fact]
        public void ChoosingALanguageSwitchesTheTextsAndTellsTheState()
        {
            // configure runs before host.Build, so debugOn is already set as the scene is built;
            // the test later looks for LanguageSelected in the captured console output.
            GameHost host = Scene.Build(h => h.sceneStateSettingsInstaller.sceneStateLoginSettings.debugOn = true);
            var languagePanel = host.sceneContainer.Resolve<LanguagePanel>();
            var localization = host.sceneContainer.Resolve<Localization>();

            languagePanel.ShowPanel(true);
            Assert.Equal(new[] { "en", "es" }, languagePanel.languageItems.Select(item => item.languageCode));
            // Item 1 is es, per the order asserted on the line above.
            string output = Scene.Output(() => languagePanel.languageItems[1].ButtonClicked());

            Assert.Equal("Verdadero", localization.Txt("true"));
            Assert.False(languagePanel.gameObject.activeSelf);
            Assert.Contains("LanguageSelected", output);
        }
    }
}
