using System;
using System.IO;
using System.Linq;
using Host;
using Template.Client;
using Template.Helpers;
using Template.Nordemex;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The game built by the host with the shipped settings; the console's output of a call.
    /// </summary>
    static class Scene
    {
        public static GameHost Build(Action<GameHost> configure = null)
        {
            var host = new GameHost();
            configure?.Invoke(host);
            host.Build();
            return host;
        }

        public static string Output(Action action)
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }
    }

    /// <summary>
    /// Saving, texts, game info, users and progress ids (Template.Helpers, Template.Client).
    /// </summary>
    public class HelpersTests : GameTest
    {
        readonly GameHost host;

        public HelpersTests()
        {
            host = Scene.Build();
        }

        static UserSavedData UserData(string mentor)
        {
            return new UserSavedData { userSaveJson = new UserSaveJson { mentor = mentor, score = 7 } };
        }

        [Fact]
        public void UserDataReadsBackPlainAndEncrypted()
        {
            var save = host.sceneContainer.Resolve<SaveUtillity>();
            save.SetActiveUser("ana");

            save.Save(UserData("Leo"), SaveFileType.userData);
            Assert.Contains("\"Leo\"", File.ReadAllText(Path.Combine(dataPath, "ana")));
            Assert.Equal("Leo", save.Load<UserSavedData>(SaveFileType.userData).userSaveJson.mentor);

            save.settings.useEncryption = true;
            save.Save(UserData("Anna"), SaveFileType.userData);
            Assert.DoesNotContain("Anna", File.ReadAllText(Path.Combine(dataPath, "ana")));
            UserSavedData loaded = save.Load<UserSavedData>(SaveFileType.userData);
            Assert.Equal(("Anna", 7), (loaded.userSaveJson.mentor, loaded.userSaveJson.score));
        }

        [Fact]
        public void EncryptedDataWithAWrongPasswordLoadsAsNothing()
        {
            var save = host.sceneContainer.Resolve<SaveUtillity>();
            save.settings.useEncryption = true;
            save.SetActiveUser("ana");
            save.Save(UserData("Leo"), SaveFileType.userData);

            save.settings.encryptionPassword = "not-the-password";
            UserSavedData loaded = new UserSavedData();
            string output = Scene.Output(() => loaded = save.Load<UserSavedData>(SaveFileType.userData));

            Assert.Null(loaded);
            Assert.Contains("Warning: Could not decrypt", output);
        }

        [Fact]
        public void DataManagerPathsFollowTheShippedSettings()
        {
            var dataManager = host.sceneContainer.Resolve<DataManager>();

            Assert.Equal("Data/Texts/Locale/languages", dataManager.ReturnFilePath(PathFileType.languages));
            Assert.Equal("Data/Texts/Locale/locale", dataManager.ReturnFilePath(PathFileType.locale));
            Assert.Equal("Data/Texts/gameInfo", dataManager.ReturnFilePath(PathFileType.gameInfo));
            Assert.Equal("Data/Texts/Content/", dataManager.ReturnFolderPath(PathFolderType.content));
        }

        [Fact]
        public void TextsComeFromTheSelectedLanguageThenTheDefault()
        {
            var localization = host.sceneContainer.Resolve<Localization>();
            Assert.Equal(new[] { "en", "es" }, localization.languages.Select(language => language.Key));

            localization.SelectLocale("es");
            Assert.Equal("Verdadero", localization.Txt("true"));

            // The shipped locales hold the same keys, so a language with one key shows the fallback
            localization.AddLocaleFromJson("{\"fr\": {\"true\": \"Vrai\"}}", "fr");
            localization.SelectLocale("fr");
            Assert.Equal(("Vrai", "False"), (localization.Txt("true"), localization.Txt("false")));
            Assert.Equal("", localization.Txt("no-such-key"));
        }

        [Fact]
        public void GameInfoGivesTheShippedVersion()
        {
            Assert.Equal("1.0.0", host.sceneContainer.Resolve<GameInfo>().ReturnEntry("version"));
        }

        [Fact]
        public void LoginManagerAddsSelectsLoadsAndSavesAUser()
        {
            var login = host.sceneContainer.Resolve<LoginManager>();
            login.settings.useUserList = true;
            login.LoadUserList();

            Assert.False(login.AddUser("  "));
            Assert.False(login.AddUser("Player"));
            Assert.True(login.AddUser(" ana "));
            Assert.Equal("ana", login.ReturnActiveUserName());

            login.LoadActiveUserData();
            Assert.Equal(new[] { 101, 102 }, login.activeUserData.progressData.nodes.Select(node => node.nodeId));
            Assert.True(File.Exists(Path.Combine(dataPath, "ana")));

            login.UpdateMentorName("Leo", true);
            login.SetActiveUser("Player", 0);
            login.LoadActiveUserData();
            Assert.False(login.HasMentor());
            login.SetActiveUser("ana", 1);
            login.LoadActiveUserData();
            Assert.Equal("Leo", login.ReturnMentorName());
        }

        [Fact]
        public void ProgressIdsPackLevelAndCategoryDigits()
        {
            var node = new NodeProgress { nodeId = 305 };
            var lesson = new LessonProgress { lessonId = 42 };

            Assert.Equal((3, 5), (node.Level(), node.CategoryId()));
            Assert.Equal((2, 4), (lesson.Level(), lesson.CategoryId()));
        }
    }
}
