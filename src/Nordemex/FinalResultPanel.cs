/*
 * Builds the end-of-game summary. It scores every unit from its saved progress, decides pass or
 * fail, saves any changed score or result through LoginManager, and shows the boss dialogue and
 * the panel itself. UpdateResults must run before ShowBoss or ShowPanel, because it sets
 * userFinalScore and gameResult, which both of them read. The rows it shows come from
 * FinalResultItem.Factory and are tracked in resultItems until the next clear. A confirm sub-panel
 * guards the reset that wipes the user's progress and returns to the menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Template.Helpers;
using TMPro;
using Zenject;
using Newtonsoft.Json;
using Template.Client;

namespace Template.Nordemex
{
    public class FinalResultPanel : MonoBehaviour
    {
        public TextMeshProUGUI pointsTxt;
        public Transform restultItemParent;
        public ScrollRect scrollRect;
        public ClearChildren clearChildren;
        public Image userAvatar;
        public Image resultImage;
        public GameObject confirmPanel;
        /// <summary>
        /// Running total worked out by CalculateAndShowUnitResults: each unit's stars plus any
        /// badge reward value.
        /// </summary>
        [HideInInspector]
        public int userFinalScore;
        /// <summary>
        /// Pass or fail from CheckIfPass; ShowBoss uses it to pick the dialogue key.
        /// </summary>
        [HideInInspector]
        public GameResult gameResult;

        #region SETTINGS

        [System.Serializable]
        public class Settings
        {
            public bool debugOn;
            public GameObject resultItemPrefab;
            public string pointsEarnedVarLocale;
            /// <summary>
            /// Format string for each row: {0} is the unit name from LevelManager and {1} is the
            /// unit score.
            /// </summary>
            public string resultItemVar;
            public int totalMaxPoints;
            public int totalMinPassPoints;
            public int interviewMinPassPoints;
            public string baseBossFinalDialogue;
            /// <summary>
            /// When false, badges add no points and rows get no bonus text, though the badge sprite
            /// is still shown.
            /// </summary>
            public bool badgeGivePoints;
            public SpriteSetList spriteSetList = new SpriteSetList();
        }
        public Settings settings = new Settings();

        [System.Serializable]
        public class BadgeRewardSet
        {
            public string name;
            public int level;
            public int value;
        }

        #endregion SETTINGS

        #region DEPENDENCIES

        [Inject]
        public void Construct(Settings settings, Localization localization, PlayManager playManager, LevelManager levelManager, TaskManager taskManager, AvatarManager avatarManager, LoginManager loginManager, DialogueUI dialogueUI, PlayerGUI playerGUI, FinalResultItem.Factory resultItemFactory)
        {
            this.settings = settings;
            this.localization = localization;
            this.playManager = playManager;
            this.levelManager = levelManager;
            this.taskManager = taskManager;
            this.avatarManager = avatarManager;
            this.loginManager = loginManager;
            this.dialogueUI = dialogueUI;
            this.playerGUI = playerGUI;
            this.resultItemFactory = resultItemFactory;
        }

        Localization localization;
        PlayManager playManager;
        LevelManager levelManager;
        TaskManager taskManager;
        AvatarManager avatarManager;
        LoginManager loginManager;
        DialogueUI dialogueUI;
        PlayerGUI playerGUI;
        FinalResultItem.Factory resultItemFactory;
        List<FinalResultItem> resultItems = new List<FinalResultItem>();

        #endregion DEPENDENCIES

        #region EVENTS

        /// <summary>
        /// The order matters: the rows are cleared first so old ones do not pile up, and the score
        /// must be summed before CheckIfPass reads it. Both values are written back together, and
        /// only when one of them differs from the saved data.
        /// </summary>
        public void UpdateResults(UserSavedData userSavedData) {
            ClearUnitResults();
            // update total user score, or total sale (number)
            CalculateAndShowUnitResults(userSavedData.progressData.nodes);
            // update result
            gameResult = CheckIfPass();
            // If game result changed or score changed, update it.
            if (loginManager.activeUserData.userSaveJson.finalScore != userFinalScore || loginManager.activeUserData.userSaveJson.gameResult != gameResult.ToString()) {
                loginManager.UpdateFinalScore(userFinalScore, true);
                loginManager.UpdateGameResult(gameResult.ToString(), true);
            }
            // The header score text is refreshed from LoginManager on every call, whether or not
            // the saved values changed.
            playerGUI.UpdateScore(loginManager.ReturnScoreTxt());
        }

        public void ShowBoss(bool showPanel) {
            // The dialogue key is the base key, a dash and the result name. For example, a base of
            // "boss-final" and a passing result give "boss-final-pass". The panel is shown or
            // hidden afterwards, through DialogueFeedbackCompleted, according to showPanel.
            dialogueUI.CreateDialogue(settings.baseBossFinalDialogue + "-" + gameResult.ToString(), new NextAction(DialogueFeedbackCompleted, showPanel), false, true, true, true);
        }

        /// <summary>
        /// Refreshes every part of the panel before it turns on. The result image reads the result
        /// string saved in LoginManager, which UpdateResults keeps equal to gameResult.
        /// </summary>
        public void ShowPanel() {
            ShowConfirmPanel(false);
            // scroll to top
            scrollRect.ScrollToTop();
            // image
            UpdateUserAvatarImage(avatarManager.ReturnCurrentAvatarSprite());
            // avatar title (earned score)
            UpdateTitleTxt(userFinalScore);
            UpdateResultImage(loginManager.activeUserData.userSaveJson.gameResult);
            // show panel
            ShowPanel(true);
        }

        public void DialogueFeedbackCompleted(bool showPanel) {
            // Calls the ShowPanel(bool) overload, which only sets the object active. It does not
            // run the full refresh in ShowPanel().
            ShowPanel(showPanel);
        }

        // clear child
        public void ClearUnitResults() {
            // Destroying the child objects and emptying the list together keeps resultItems
            // matched to the rows on screen.
            clearChildren.Clear();
            resultItems.Clear();
        }

        public void UpdateUserAvatarImage(Sprite sprite) {
            Tools.UpdateSprite(userAvatar, sprite);
        }

        public void UpdateResultImage(string result) {
            // Looks up the sprite set named by the saved result string, for example "pass" or
            // "fail".
            Tools.UpdateSprite(resultImage, settings.spriteSetList.ReturnSpriteSet(result).sprite);
        }

        // calculate final results
        public void CalculateAndShowUnitResults(List<NodeProgress> units) {
            // Resets the total so that repeated calls do not add up. Example: lessons with 3, 2
            // and 3 stars give 8, and a badge worth 2 raises the unit to 10.
            userFinalScore = 0;           
            int unitScore;
            foreach (NodeProgress unit in units) {
                unitScore = 0;
                // collect all unit's task score
                foreach(var lesson in unit.lessons) {
                    unitScore += (int)lesson.game.stars;
                }
                // check if unit has badges to add to final score
                int unitBadgeValue = 0;
                // The badge reward is looked up only when badges give points and the unit has a
                // bonus type. Otherwise it stays 0.
                if (settings.badgeGivePoints && !Tools.IsNullOrEmpty(unit.bonusType)) {
                    unitBadgeValue = ReturnBadgeValue(unit);
                }
                // show unit result to ui                
                CreateResultItem(PrepareResultItemTxt(unit.nodeId, unitScore), settings.badgeGivePoints ? PrepareResultItemBadgeTxt(unit.bonusType, unitBadgeValue) : null, PrepareResultItemBadgeSprite(unit.bonusType));
                // add to user score
                userFinalScore += unitScore + unitBadgeValue;
            }
            // update layout to always show last result first
            Canvas.ForceUpdateCanvases();
        }

        /// <summary>
        /// Each new row is placed under restultItemParent, filled, and added to resultItems so that
        /// ClearUnitResults can forget it later.
        /// </summary>
        public void CreateResultItem(string resultText, string badgeBonusText, Sprite sprite) {
            // instantiate prefab
            FinalResultItem resultItem = resultItemFactory.Create();
            Tools.PositionToParent(resultItem.transform, restultItemParent, 1);
            // update content
            resultItem.UpdateContent(resultText, badgeBonusText, sprite);
            // collect to list
            resultItems.Add(resultItem);
        }

        /// <summary>
        /// Both limits must be met. Example: with a pass mark of 60 and an interview mark of 5, a
        /// total of 70 with a final task score of 4 still fails.
        /// </summary>
        public GameResult CheckIfPass() {
            return (userFinalScore >= settings.totalMinPassPoints && loginManager.ReturnFinalTaskScore() >= settings.interviewMinPassPoints) ? GameResult.pass : GameResult.fail;
        }

        private string PrepareResultItemTxt(int unitId, int unitFinalScore) {
            return string.Format(settings.resultItemVar, levelManager.ReturnUnitName(unitId), unitFinalScore);
        }

        private string PrepareResultItemBadgeTxt(string badge, int badgePoints) {
            // Gives "+N" for a unit with a badge, for example "+0" when the reward is zero, and
            // null otherwise so the row hides its bonus label.
            return Tools.IsNullOrEmpty(badge) ? null : "+" + badgePoints.ToString();
        }

        private Sprite PrepareResultItemBadgeSprite(string badge) {
            // A unit with no badge shows the pass or fail sprite from the final task score alone.
            // A unit with a badge shows that badge's sprite from LevelManager's settings.
            return Tools.IsNullOrEmpty(badge) ? settings.spriteSetList.ReturnSpriteSet(loginManager.ReturnFinalTaskScore() >= settings.interviewMinPassPoints ? GameResult.pass.ToString() : GameResult.fail.ToString()).sprite : levelManager.settings.ReturnSpriteSet(badge).sprite;
        }

        public void UpdateTitleTxt(int earnedPoints) {
            // The localized format gets the earned points as {0} and settings.totalMaxPoints as
            // {1}.
            Tools.UpdateText(pointsTxt, string.Format(localization.Txt(settings.pointsEarnedVarLocale), earnedPoints, settings.totalMaxPoints));
        }

        public void BackButtonClicked() {
            taskManager.PlayClickSfx();
            ShowPanel(false);
        }

        public void ResetButtonClicked() {
            taskManager.PlayClickSfx();
            ShowConfirmPanel(true);
        }

        public void CloseConfirmPanel() {
            taskManager.PlayClickSfx();
            ShowConfirmPanel(false);
        }

        /// <summary>
        /// Resets the play and login data first and then clears the current task. It hides both
        /// panels, drops the current unit and saved task references, and only then returns to the
        /// menu.
        /// </summary>
        public void ConfirmResetButtonClicked() {
            taskManager.PlayClickSfx();

            playManager.ResetUserData();
            loginManager.ResetUserData(false, false);

            taskManager.ClearCurrentTask();
            // Hide panel again
            ShowConfirmPanel(false);
            ShowPanel(false);

            playManager.currentUnit = null;
            playManager.currentTaskSavedData = null;
            playManager.ReturnToMenu();
        }

        public void ShowPanel(bool enabled) {
            this.gameObject.SetActive(enabled);
        }

        public void ShowConfirmPanel(bool enable) {
            // The confirm panel is optional, so every caller is safe to run when it is not
            // assigned.
            if (confirmPanel != null) {
                confirmPanel.SetActive(enable);
            }
        }

        #endregion EVENTS

        #region HELPERS

        private int ReturnBadgeValue(NodeProgress unit) {
            // The badge's point value comes from the reward set that LevelManager's settings hold
            // for the unit's bonus type.
            return levelManager.settings.ReturnRewardSet(unit.bonusType).rewardValue;
        }

        #endregion HELPERS
    }
}
