/*
 * Plays the tasks of unit 101 through the built scene: before each test, a returning player with
 * an avatar and a mentor is saved, the map gets two unit rooms, and unit 101 is opened from the
 * map. Play prepares the task UI prefab for a set type, lets the test add the child controls it
 * needs, clicks a room item bound to that task's saved lesson and closes the intro, then hands
 * back the UI found under the task parent. Answers, drops and selections go through the UI's own
 * handlers with frames in between, and results are read from the save panel's points text, the
 * result panel and the player's save file. The last tests drive progress directly through
 * LoginManager to check unit bonuses, level unlocking, the final result, reset and saved volumes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using Newtonsoft.Json;
using Template.Client;
using Template.Helpers;
using Template.Nordemex;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // A returning player plays the tasks of unit 101 from its room items, in the game as the host joins it
    public class PlayTests : SceneTest
    {
        /// <summary>
        /// The task manager settings, holding the prefab for each set type and the item prefabs of
        /// the drag and word puzzle tasks.
        /// </summary>
        readonly TaskManager.Settings tasks;
        readonly LoginManager login;
        readonly TaskManager taskManager;
        readonly SceneStateManager sceneStateManager;

        /// <summary>
        /// The player's save file as written on disk; Saved parses it again on each read, so it
        /// shows only what was really saved.
        /// </summary>
        string SavedText => File.ReadAllText(Path.Combine(dataPath, "player"));
        UserSavedData Saved => JsonConvert.DeserializeObject<UserSavedData>(SavedText);
        string Points => Get<SavePanel>().pointsTxt.text;

        public PlayTests()
        {
            StartScene();
            tasks = host.gameSettingsInstaller.gameSettings.taskManagerSettings;
            login = Get<LoginManager>();
            taskManager = Get<TaskManager>();
            sceneStateManager = Get<SceneStateManager>();

            // The audio manager gets a music source, the timer is switched to miliseconds and its
            // time-up event is wired to PlayManager.TimeUp, which the time-up test relies on.
            Get<AudioManager>().musicSource = Add<AudioSource>(Get<AudioManager>());
            Get<Timer>().miliseconds = true;
            Get<Timer>().TimeUpEvents.AddListener(Get<PlayManager>().TimeUp);
            Get<SavePanel>().settings = new Template.Nordemex.Settings { scoreVarLocaleKey = "task-score-var", lowScore = 2, mediumScore = 4 };
            // The map's rooms: unit 101 and the final interview 102
            Transform row = new GameObject("row").transform;
            Get<LevelManager>().rows.Add(row);
            foreach (int unitId in new[] { 101, 102 })
            {
                Unit.Settings unit = Add<Unit>(row).settings;
                unit.unitId = unitId;
                // categoryId is the unit id's last digit: 1 for 101 and 2 for 102.
                unit.categoryId = unitId % 10;
            }
            // The hand-made units are injected afterwards so they get the scene container's
            // dependencies.
            host.sceneContainer.InjectGameObject(row.gameObject);

            // Logged in, with an avatar and a mentor, the player opens unit 101 on the map
            login.activeUsername = "player";
            // ResetUserData gives the new name fresh data; showIntro off and a mentor set make
            // this a returning player, which the mentor test undoes.
            login.ResetUserData();
            login.activeUserData.userSaveJson.avatarId = 1;
            login.activeUserData.userSaveJson.showIntro = false;
            login.activeUserData.userSaveJson.mentor = "Anna";
            // Saved before the map opens, so SavedText has a file to read in every test.
            login.SaveActiveUserData();
            sceneStateManager.ChangeState(SceneStates.levelSelection);
            // The first unit on the map is 101, added first above.
            Get<LevelManager>().units[0].ButtonClicked();
        }

        // Sets up the task UI prefab of setType, clicks the room item of taskId and closes the task's intro
        T Play<T>(string setType, int taskId, Action<T> setUp = null) where T : TaskGenericUI
        {
            T prefab = Prefab<T>(tasks.ReturnTaskPrefab(setType).gameObject);
            // setUp runs on the prefab before the room item is clicked.
            setUp?.Invoke(prefab);
            RoomItem roomItem = new GameObject("RoomItem").AddComponent<RoomItem>();
            roomItem.Init(Get<TaskSelectionUI>());
            roomItem.settings.roomItemSet = new RoomItemSet { taskId = taskId };
            // The room item is bound to node 101's lesson with the task's id, the record whose
            // saved result the tests check.
            roomItem.settings.taskSaveData = login.activeUserData.progressData.ReturnNodeById(101).ReturnLessonById(taskId);
            roomItem.ItemButtonClicked();
            Assert.Equal(SceneStates.play, sceneStateManager.CurrentState);
            // The intro panel is closed first, then the task UI is taken from under taskParent.
            Get<IntroTaskPanel>().OkButtonClicked();
            return taskManager.taskParent.GetComponentInChildren<T>();
        }

        TaskTrueFalseUI PlayTrueFalse() => Play<TaskTrueFalseUI>("TrueFalseSet", 11, prefab =>
        {
            // Two answer toggles, labelled with the true and false locale keys.
            prefab.answerToggles = Children<AnswerToggle>(prefab, 2);
            prefab.answerToggles[0].buttonNameLocaleKey = "true";
            prefab.answerToggles[1].buttonNameLocaleKey = "false";
        });

        // Picks a right or wrong answer of the shown question and goes on to the next one
        void Answer(TaskGenericUI ui, params bool[] rights)
        {
            foreach (bool right in rights)
            {
                // First takes any toggle whose correctness matches; isOn is set and the click
                // handler called, as a player's click would do.
                AnswerToggle answer = ui.GetComponentsInChildren<AnswerToggle>().First(item => item.isCorrect == right);
                answer.toggle.isOn = true;
                answer.OnToggleClicked(true);
                ui.ContinueButtonClicked();
                // Seventy frames let the feedback and the move to the next question finish.
                host.RunFrames(70);
            }
        }

        [Fact]
        public void TrueFalseIsScoredThenSavedWithTheMentorsBandAndEachQuestionsFeedback()
        {
            // Right, wrong, right over three questions gives 4 of 6: two points for each right
            // answer.
            Answer(PlayTrueFalse(), true, false, true);

            Assert.Equal("4 of 6 points", Points);
            // The dialogue for that score comes from the mentor set on the player in the
            // constructor.
            Assert.Equal("Good work! A little more practice and you'll master it.", Get<DialogueUI>().dialogueItems.Single().dialogueTxt.text);
            taskManager.SaveButtonClicked();
            ResultItem[] results = Get<ResultPanel>().restultItemParent.GetComponentsInChildren<ResultItem>();
            // The first six characters of each result's feedback tell right answers apart from the
            // explanation given for the wrong one.
            Assert.Equal(new[] { "Right:", "It is ", "Right:" }, results.Select(item => item.feedbackTxt.text.Substring(0, 6)));

            taskManager.CloseResultsButtonClicked();
            Assert.Equal(SceneStates.levelSelection, sceneStateManager.CurrentState);
            // After the results close, the file on disk holds the lesson as completed with 4
            // stars, the same number as the points.
            GameProgress saved = Saved.progressData.ReturnNodeById(101).ReturnLessonById(11).game;
            Assert.Equal("completed", saved.gameState);
            Assert.Equal(4, saved.stars);
        }

        [Fact]
        public void TheChosenLanguageReachesTheTaskContent()
        {
            // Español chosen in the language panel, then the map entered again, as after the login
            LanguagePanel languagePanel = Get<LanguagePanel>();
            languagePanel.ShowPanel(true);
            languagePanel.languageItems.Single(item => item.languageCode == "es").ButtonClicked();
            sceneStateManager.ChangeState(SceneStates.levelSelection);

            TaskTrueFalseUI ui = PlayTrueFalse();
            // The task content, not just the interface texts, comes in Spanish: the intro text and
            // whichever question is shown first.
            Assert.StartsWith("Decide si cada frase", ((TrueFalseSet)ui.ReturnUsedDataSet()).introText);
            Assert.Contains(ui.questionTxt.text, new[] { "Llegar puntual a las reuniones muestra respeto por tus compañeros.", "Nunca debes pedir ayuda a un compañero.",
                "Un breve resumen después de una reunión ayuda a todos a recordar las decisiones." });
        }

        [Fact]
        public void AfterTheIntroANewPlayerChoosesAMentorWhoIsSavedAndShownOnTheMap()
        {
            MentorSelectUI mentorSelect = Get<MentorSelectUI>();
            // Clearing the mentor and turning showIntro on makes the player a new one, saved
            // before level selection is entered again.
            login.activeUserData.userSaveJson.mentor = null;
            login.activeUserData.userSaveJson.showIntro = true;
            login.SaveActiveUserData();

            sceneStateManager.ChangeState(SceneStates.levelSelection);
            // The intro dialogue comes first, and mentor selection stays hidden until it is
            // skipped.
            Assert.False(mentorSelect.gameObject.activeSelf);
            Get<DialogueUI>().SkipButtonClicked();
            Assert.True(mentorSelect.gameObject.activeSelf);
            mentorSelect.mentorSelectItems.Single(item => item.mentorSet.name == "Leo").ToggleClicked(true);
            mentorSelect.OkButtonClicked();
            // A frame of 1.5 seconds lets the panel close before its state, the save file and the
            // map's mentor name are checked.
            EngineLoop.Frame(1.5f);

            Assert.False(mentorSelect.gameObject.activeSelf);
            Assert.Equal("Leo", Saved.userSaveJson.mentor);
            Assert.False(Saved.userSaveJson.showIntro);
            Assert.Equal("Leo", Get<Template.Nordemex.PlayerGUI>().mentorNameTxt.text);
        }

        [Fact]
        public void MultipleChoiceScoresEachRightAnswer()
        {
            // Three toggles and two points a question: one right answer of three gives 2 of 6, and
            // each question's playerAnswerCorrect records the pick.
            TaskMultipleChoiceUI ui = Play<TaskMultipleChoiceUI>("MultipleChoiceSet", 12, prefab => prefab.answerToggles = Children<AnswerToggle>(prefab, 3));
            Answer(ui, false, true, false);

            Assert.Equal("2 of 6 points", Points);
            Assert.Equal(new[] { false, true, false }, ((MultipleChoiceSet)ui.ReturnUsedDataSet()).questions.Select(item => item.playerAnswerCorrect));
        }

        [Fact]
        public void DecisionTreeFollowsEachAnswersTargetAndScoresTheLastAnswer()
        {
            // Each answer leads to the question or ending that its target names, so the text
            // changes after every choice.
            TaskDecisionTreeUI ui = Play<TaskDecisionTreeUI>("DecisionTreeSet", 13, prefab => prefab.answerToggles = Children<DecisionTreeToggle>(prefab, 2));
            void Choose(string answer)
            {
                DecisionTreeToggle toggle = ui.GetComponentsInChildren<DecisionTreeToggle>().First(item => item.decisionTreeAnswer.answerText == answer);
                toggle.toggle.isOn = true;
                toggle.OnToggleClicked(true);
                ui.ContinueButtonClicked();
            }
            Choose("That is not my department.");
            Assert.Equal("The client asks to speak to someone who can help. What do you do?", ui.questionTxt.text);
            Choose("Pass the call to the right colleague and explain the case.");
            Assert.Equal("Good: the client reaches someone who can help.", ui.questionTxt.text);
            ui.EndTaskButtonClicked();

            // Only the last answer scores, giving 4 of 6 after two choices.
            Assert.Equal("4 of 6 points", Points);
        }

        TaskMemoryUI PlayMemory(int buttons) => Play<TaskMemoryUI>("MemorySet", 14, prefab =>
        {
            prefab.memoryButtons = Children<MemoryButton>(prefab, buttons);
            prefab.memoryButtons.ForEach(button => button.button.gameObject.AddComponent<Image>());
        });

        [Fact]
        public void MemoryClosesAWrongPairKeepsTheRightOnesAndGivesItsPointsWhenAllAreFound()
        {
            TaskMemoryUI ui = PlayMemory(6);
            // Buttons 2i and 2i+1 hold the two sides of pair i: 0 and 2 are no pair
            foreach (string pair in new[] { "02", "01", "23", "45" })
            {
                ui.memoryButtons[pair[0] - '0'].OnButtonClicked();
                ui.memoryButtons[pair[1] - '0'].OnButtonClicked();
                // 240 frames give a wrong pair time to close again and a right pair time to be
                // marked correct.
                host.RunFrames(240);
                Assert.Equal(pair == "02" ? MemoryButtonState.closed : MemoryButtonState.correct, ui.memoryButtons[pair[1] - '0'].memoryButtonState);
            }

            // The points appear only once all three pairs are found.
            Assert.Equal("6 of 6 points", Points);
        }

        [Fact]
        public void MemoryWithFewerButtonsThanCardsEndsTheTaskWithNoPoints()
        {
            // Four buttons cannot hold the task's cards, and the task is expected to end at once
            // with 0 of 6 points.
            PlayMemory(4);
            Assert.Equal("0 of 6 points", Points);
        }

        [Theory]
        [InlineData(4, "3 of 6 points")]
        [InlineData(3, "2 of 5 points")]
        public void DragScoresEachItemDroppedOnItsOwnZone(int pairs, string points)
        {
            ((DragSet)Get<ContentManager>().ReturnTaskByTaskId(15)).answers.RemoveRange(pairs, 4 - pairs);
            Prefab<DragItem>(tasks.taskDragUISettings.dragItemPrefab);
            Prefab<DropZoneItem>(tasks.taskDragUISettings.dropZoneItemPrefab);
            TaskDragUI ui = Play<TaskDragUI>("DragSet", 15);
            // Ordering by matchId lines up items[i] with zones[i] whatever order the task laid
            // them out in.
            DragItem[] items = ui.dragParent.GetComponentsInChildren<DragItem>().OrderBy(item => item.matchId).ToArray();
            DropZoneItem[] zones = ui.dropZoneParent.GetComponentsInChildren<DropZoneItem>().OrderBy(item => item.matchId).ToArray();
            // Items 1 and 2 on each other's zone, 3 and 4 on their own
            int[] zoneOfItem = { 1, 0, 2, 3 };
            for (int i = 0; i < items.Length; i++)
            {
                // Each drop passes the dragged item's object as pointerDrag, as the event system
                // would.
                zones[zoneOfItem[i]].OnDrop(new PointerEventData(null) { pointerDrag = items[i].gameObject });
            }
            host.RunFrames(70);

            // A right match earns correctPoints and the next one correctPointsAlt, of a total that counts an odd pair too
            Assert.Equal(points, Points);
            DragSet used = (DragSet)ui.ReturnUsedDataSet();
            Assert.Equal(new[] { false, false, true, true }.Take(pairs), used.answers.Select(item => item.isCorrect));
            // answers[0] records the text of the item dropped on its zone, here the second item.
            Assert.Equal("Keeps the accounts", used.answers[0].playerAnswer);
        }

        [Fact]
        public void WordPuzzleFindsOnlyTheGridsWordsAndScoresThemWhenAllAreFound()
        {
            Prefab<WordPuzzleLetterItem>(tasks.taskWordPuzzleUISettings.letterItemPrefab);
            Prefab<WordPuzzleWordItem>(tasks.taskWordPuzzleUISettings.wordItemPrefab);
            TaskWordPuzzleUI ui = Play<TaskWordPuzzleUI>("WordPuzzleSet", 16);
            WordPuzzleLetterItem[] letters = ui.letterParent.GetComponentsInChildren<WordPuzzleLetterItem>();
            PointerEventData pointer = new PointerEventData(null) { dragging = true };
            // TEAM across, WG (no word), GOAL down, PLAN diagonally: cells as row and column
            foreach (string line in new[] { "00 01 02 03", "10 11", "11 21 31 41", "12 23 34 45" })
            {
                // Each cell is written as a row digit then a column digit and found among the
                // letters by those indexes; Single fails if a cell is missing.
                WordPuzzleLetterItem[] cells = line.Split(' ').Select(cell => letters.Single(item => item.rowIndex == cell[0] - '0' && item.columnIndex == cell[1] - '0')).ToArray();
                // A selection is a pointer down on the first cell, an enter on each following cell
                // and an end drag on the last, with dragging set on the shared pointer data.
                cells[0].OnPointerDown(pointer);
                cells.Skip(1).ToList().ForEach(cell => cell.OnPointerEnter(pointer));
                cells.Last().OnEndDrag(pointer);
                host.RunFrames(150);
                // cells[1] is checked right after its line, before GOAL reuses cell 11, so the
                // line that spells no word leaves it idle.
                Assert.Equal(line == "10 11" ? WordLetterState.idle : WordLetterState.found, cells[1].state);
            }

            Assert.Equal("6 of 6 points", Points);
        }

        [Fact]
        public void TimeUpEndsTheTaskWithoutSaving()
        {
            // The file is captured before playing so the test can show time running out leaves it
            // untouched.
            string saved = SavedText;
            PlayTrueFalse();
            // Whole-second frames up to 200 seconds of game time, stopping as soon as the time-up
            // panel shows.
            for (int second = 0; second < 200 && !taskManager.timeUpPanel.activeSelf; second++)
            {
                EngineLoop.Frame(1f);
            }
            Assert.True(taskManager.timeUpPanel.activeSelf);

            taskManager.TimeUpOkButtonClicked();
            Assert.Equal(SceneStates.levelSelection, sceneStateManager.CurrentState);
            Assert.Equal(saved, SavedText);
            // The lesson in memory stays unlock as well, so running out of time records no result.
            Assert.Equal("unlock", login.activeUserData.progressData.ReturnNodeById(101).ReturnLessonById(11).game.gameState);
        }

        void CompleteUnits(int taskStars, int interviewStars)
        {
            // Every lesson of unit 101 gets taskStars, and lesson 21 of node 102 gets
            // interviewStars, each marked completed.
            login.activeUserData.progressData.ReturnNodeById(101).lessons.ForEach(lesson => login.UpdateUserDataLevels(101, lesson.lessonId, taskStars, UnitStatus.completed));
            login.UpdateUserDataLevels(102, 21, interviewStars, UnitStatus.completed);
        }

        [Fact]
        public void CompletingAUnitSetsItsBonusAndCompletingALevelUnlocksTheNext()
        {
            // A level 2 after level 1 (the shipped progress has level 1 only)
            ProgressData progress = login.activeUserData.progressData;
            // Level 2 node 201 is added locked with one lesson, so completing level 1 has
            // something to unlock.
            progress.nodes.Add(new NodeProgress { nodeId = 201, nodeState = "locked", lessons = { new LessonProgress { lessonId = 31, game = new GameProgress() } } });
            CompleteUnits(4, 9);

            // 44 of unit 101's 66 points: 67%
            Assert.Equal("silver", progress.ReturnNodeById(101).bonusType);
            Assert.Equal("completed", progress.ReturnNodeById(101).nodeState);
            Assert.Equal("unlock", progress.ReturnNodeById(201).nodeState);
            // With node 201 still to play, the game stays incomplete.
            Assert.Equal("incomplete", login.activeUserData.userSaveJson.gameStatus);
        }

        [Theory]
        [InlineData(4, 9, 56, "pass")]
        [InlineData(4, 3, 50, "fail")]
        [InlineData(2, 9, 32, "fail")]
        [InlineData(3, 6, 39, "fail", false)]
        public void ACompletedGamePassesWithEnoughPointsAndEnoughInterviewPoints(int taskStars, int interviewStars, int total, string result, bool badgeGivePoints = true)
        {
            // badgeGivePoints is set on the panel before the units are completed and the panel
            // opened.
            Get<FinalResultPanel>().settings.badgeGivePoints = badgeGivePoints;
            CompleteUnits(taskStars, interviewStars);
            // Completing every unit marks the game completed in the save file before the final
            // result panel opens.
            Assert.Equal("completed", Saved.userSaveJson.gameStatus);
            sceneStateManager.ButtonClicked("finalResultButton");

            // Unit 101's points, its badge (silver 3, bronze 1) unless badges give no points, and the interview's points
            Assert.True(Get<FinalResultPanel>().gameObject.activeSelf);
            // Worked: 4 stars over unit 101's lessons make 44, silver adds 3 and the interview 9,
            // giving 56; 4 and 3 give 50 and fail on interview points; 2 stars give 22 plus bronze
            // 1 plus 9, 32; 3 and 6 without badge points give 33 plus 6, 39.
            Assert.Equal(total, Get<FinalResultPanel>().userFinalScore);
            Assert.Equal(result, Saved.userSaveJson.gameResult);
        }

        [Fact]
        public void ResetFromTheFinalResultsSavesANewPlayersProgressAndReturnsToTheLogin()
        {
            CompleteUnits(4, 9);
            sceneStateManager.ButtonClicked("finalResultButton");

            // Confirming the reset writes fresh progress, every lesson unlock and gameStatus
            // incomplete, into the same player's file and returns to login.
            Get<FinalResultPanel>().ConfirmResetButtonClicked();
            Assert.Equal(SceneStates.login, sceneStateManager.CurrentState);
            Assert.False(Get<FinalResultPanel>().gameObject.activeSelf);
            Assert.Equal("incomplete", Saved.userSaveJson.gameStatus);
            Assert.All(Saved.progressData.nodes.SelectMany(node => node.lessons), lesson => Assert.Equal("unlock", lesson.game.gameState));
        }

        [Fact]
        public void SoundVolumesSetInOptionsAreSavedAndReadBackAtTheNextStart()
        {
            // A task is open so options are reached from play, and resume returns to play.
            PlayTrueFalse();
            sceneStateManager.ButtonClicked("optionsButton");
            Assert.Equal(SceneStates.options, sceneStateManager.CurrentState);
            Get<OptionsGUI>().MusicSliderValueChanged(0.25f);
            Get<OptionsGUI>().SfxSliderValueChanged(0.5f);
            sceneStateManager.ButtonClicked("resumeButton");
            Assert.Equal(SceneStates.play, sceneStateManager.CurrentState);

            // The loop is reset and a second host built, so the volumes can only come back from
            // what was saved, not from the running objects.
            EngineLoop.Reset();
            host = new GameHost();
            host.Build();
            SoundSettings sound = host.gameSettingsInstaller.helpersSettings.soundSettings;
            Assert.Equal(0.25f, sound.musicVolume);
            Assert.Equal(0.5f, sound.effectsVolume);
        }
    }
}
