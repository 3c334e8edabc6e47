/*
 * Covers the helper services: saving with and without encryption, data paths, localization
 * fallback, game info, login user handling, list helpers and id digits. Scene builds a host after
 * letting a test change its installers, and Output swaps the console writer so a test can read
 * what a call printed. HelpersTests builds one host per test in its constructor, each test
 * resolves what it needs from that host's scene container, and saved files are read back from
 * dataPath to check what reached disk.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Host;
using Newtonsoft.Json;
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
            // configure runs on the host before Build, so changes to its installers take effect in
            // what Build sets up.
            configure?.Invoke(host);
            host.Build();
            return host;
        }

        public static string Output(Action action)
        {
            // The current writer is kept so that finally restores it even when action throws;
            // without that, later tests would keep writing into this StringWriter.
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
            // The text is read after the original writer is back, so it holds only what action
            // wrote.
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
            // xUnit creates a new class instance for each test, so every test gets its own host.
            host = Scene.Build();
        }

        static UserSavedData UserData(string mentor)
        {
            // score is fixed at 7 so the encrypted round trip can check a second field besides the
            // mentor.
            return new UserSavedData { userSaveJson = new UserSaveJson { mentor = mentor, score = 7 } };
        }

        [Fact]
        public void UserDataReadsBackPlainAndEncrypted()
        {
            var save = host.sceneContainer.Resolve<SaveUtillity>();
            // The active user's name becomes the save file's name under dataPath, as the File
            // reads below show.
            save.SetActiveUser("ana");

            save.Save(UserData("Leo"), SaveFileType.userData);
            Assert.Contains("\"Leo\"", File.ReadAllText(Path.Combine(dataPath, "ana")));
            Assert.Equal("Leo", save.Load<UserSavedData>(SaveFileType.userData).userSaveJson.mentor);

            // Turning on encryption in the same settings changes the next save: the plain mentor
            // name must no longer appear in the file, while Load still gives both fields back.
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

            // The password changes after the save, so the next Load cannot decrypt; it is expected
            // to print a warning and return null without throwing.
            save.settings.encryptionPassword = "not-the-password";
            // loaded starts non-null so that the null assertion proves Load itself returned null.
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

            // es holds its own value for the key; fr below is given a single key.
            localization.SelectLocale("es");
            Assert.Equal("Verdadero", localization.Txt("true"));

            // The shipped locales hold the same keys, so a language with one key shows the fallback
            localization.AddLocaleFromJson("{\"fr\": {\"true\": \"Vrai\"}}", "fr");
            localization.SelectLocale("fr");
            Assert.Equal(("Vrai", "False"), (localization.Txt("true"), localization.Txt("false")));
            // A key found in no locale gives an empty string, not the key or null.
            Assert.Equal("", localization.Txt("no-such-key"));
        }

        // What call returns, failing when it has not finished within a few seconds
        static T Within<T>(Func<T> call)
        {
            // Task.Run keeps a call that never returns from hanging the run: Wait gives up after
            // five seconds and the assertion fails, while the task itself is left running.
            Task<T> task = Task.Run(call);
            Assert.True(task.Wait(TimeSpan.FromSeconds(5)), "did not finish");
            return task.Result;
        }

        [Fact]
        public void GameInfoGivesTheShippedVersion()
        {
            Assert.Equal("1.0.0", host.sceneContainer.Resolve<GameInfo>().ReturnEntry("version"));

            // Without its file, an entry is empty
            var dataManager = host.sceneContainer.Resolve<DataManager>();
            // The resolved DataManager's settings are changed and a new GameInfo is built by hand,
            // so this instance reads its file under the changed name.
            dataManager.settings.gameInfoFile = "no-such-file";
            var gameInfo = new GameInfo();
            gameInfo.Construct(new GameInfo.Settings(), dataManager);
            Assert.Equal("", gameInfo.ReturnEntry("version"));
        }

        [Fact]
        public void SavedSettingsFromAMissingResourceOnlyWarn()
        {
            var savedSettings = host.sceneContainer.Resolve<GameSavedSettings>();
            // A missing resource name is expected only to print a warning; the test fails if the
            // call throws.
            Assert.Contains("Cannot load Settings List", Scene.Output(() => savedSettings.LoadSettingsFromResources("no-such-settings")));
        }

        [Fact]
        public void ReportCopyKeepsEveryField()
        {
            var report = new Report(42) { gems = 3, coins = 5, startDateTime = new DateTime(2024, 5, 1), finishDateTime = new DateTime(2024, 5, 2) };
            report.items.Add(new ReportItem(7));
            // Comparing the JSON of the original and the copy checks every serialized field at
            // once, the items list included.
            Assert.Equal(JsonConvert.SerializeObject(report), JsonConvert.SerializeObject(new Report(report)));
        }

        [Fact]
        public void ModularActionsRunOnEachItem()
        {
            var taken = new List<string>();
            // The condition always holds, so each item reaches the action in list order.
            new List<string> { "a", "b" }.Iterate<string, string>(() => true, taken.Add);
            Assert.Equal(new[] { "a", "b" }, taken);
        }

        [Fact]
        public void ListShuffleAndRandomPicksFinish()
        {
            // A list longer than a byte counts
            List<int> list = Enumerable.Range(0, 300).ToList();
            // Shuffle runs inside Within, so a shuffle that never ends fails after five seconds;
            // sorted afterwards, the list must still hold the same 300 numbers.
            Within(() => { list.Shuffle(); return list; });
            Assert.Equal(Enumerable.Range(0, 300), list.OrderBy(i => i));

            // Repeated items give fewer distinct picks than asked
            Assert.Equal(new[] { 1, 2 }, Within(() => new List<int> { 1, 1, 2 }.GetRandomItems(3)).OrderBy(i => i));
        }

        [Fact]
        public void LoginManagerAddsSelectsLoadsAndSavesAUser()
        {
            var login = host.sceneContainer.Resolve<LoginManager>();
            login.settings.useUserList = true;
            login.LoadUserList();

            // A blank name and Player, which is already in the list at index 0 as used below, are
            // refused; the spaced name is stored trimmed and made active.
            Assert.False(login.AddUser("  "));
            Assert.False(login.AddUser("Player"));
            Assert.True(login.AddUser(" ana "));
            Assert.Equal("ana", login.ReturnActiveUserName());

            login.LoadActiveUserData();
            // A new user's progress starts with nodes 101 and 102, and the user's file exists
            // after the load.
            Assert.Equal(new[] { 101, 102 }, login.activeUserData.progressData.nodes.Select(node => node.nodeId));
            Assert.True(File.Exists(Path.Combine(dataPath, "ana")));

            // Switching to Player and back shows the mentor is kept per user: Player has none,
            // while the first user's file keeps the mentor set before the switch.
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

            // Worked: node 305 yields level 3 from its first digit and category 5 from its last,
            // while lesson 42 yields level 2 from its last digit and category 4 from its first, so
            // the two id kinds place the digits the opposite way round.
            Assert.Equal((3, 5), (node.Level(), node.CategoryId()));
            Assert.Equal((2, 4), (lesson.Level(), lesson.CategoryId()));
        }
    }
}
