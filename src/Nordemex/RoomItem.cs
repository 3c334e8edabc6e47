/*
 * Stands for one clickable task object in a room on the task selection screen. Init must run
 * first, because it stores the TaskSelectionUI that receives clicks and caches the RectTransform
 * that UpdatePosition moves. UpdateSettings sets the sprite from a room item set. UpdateStatus
 * turns the button and outline on or off from the task's saved state.
 */
using UnityEngine;
using UnityEngine.UI;
using Template.Client;
using Template.Helpers;

namespace Template.Nordemex
{
    public class RoomItem : MonoBehaviour
    {
        [Header("Setup")]
        public Button button;
        public Image image;
        public OutlineEffects outlineEffects;

        #region DEPENDENCIES

        RectTransform rectTransform;
        TaskSelectionUI taskSelectionUI;

        [System.Serializable]
        public class Settings
        {
            public RoomItemSet roomItemSet; // generic room item set from settings
            public LessonProgress taskSaveData; // game saved data for a given task          
        }
        [Header("Runtime")]
        public Settings settings = new Settings();

        public void Init(TaskSelectionUI taskSelectionUI) {
            this.taskSelectionUI = taskSelectionUI;
            rectTransform = GetComponent<RectTransform>();
        }

        public void UpdateSettings(RoomItemSet roomItemSet) {
            // update settings
            settings.roomItemSet = roomItemSet;
            // update Image
            UpdateImage(roomItemSet.sprite);
        }

        public void UpdateImage(Sprite sprite) {
            Tools.UpdateSprite(image, sprite);
        }

        public void UpdateStatus(LessonProgress taskSaveData) {
            settings.taskSaveData = taskSaveData;
            // A task with no saved data counts as available, as does a task whose state is
            // "unlock" or "incomplete". Any other state disables both the button and the outline.
            bool isAvailable = taskSaveData == null || taskSaveData.game.gameState == UnitStatus.unlock.ToString() || taskSaveData.game.gameState == UnitStatus.incomplete.ToString();
            button.interactable = isAvailable;
            outlineEffects.enabled = isAvailable;
        }
        #endregion DEPENDENCIES

        #region EVENTS

        public void UpdatePosition(int positionX, int positionY) {
            // Setting the local position from a Vector2 leaves z at 0.
            rectTransform.localPosition = new Vector2(positionX, positionY);
        }

        public void ItemButtonClicked() {
            // Passes itself back so TaskSelectionUI can read this item's room item set and saved
            // data.
            taskSelectionUI.TaskButtonClicked(this);
        }

        #endregion EVENTS
    }
}
