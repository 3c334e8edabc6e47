/*
 * Runs a matching task in which draggable items carrying side A texts are dropped onto zones that
 * show side B as text or an image. Answer i becomes drag item and drop zone with matchId i + 1. A
 * drop is accepted only on an active, empty zone. The drop deactivates both items and records the
 * dragged text as the player's answer, but correctness is not checked at drop time. Once no drag
 * item is still active, the timer stops, and after endTaskDelay every zone's pairing is scored.
 * Correct matches alternately earn correctPoints and correctPointsAlt, and the result is reported
 * through TaskManager.TaskCompleted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Template.Helpers;
using TMPro;

namespace Template.Nordemex
{
    public class TaskDragUI : TaskGenericUI
    {
        public GameObject questionPanel;
        public TextMeshProUGUI questionTxt;
        public Transform rootTransform;
        public Transform dragParent;
        public Transform dropZoneParent;
        public ClearChildren clearDragChildren;
        public ClearChildren clearDropChildren;

        DragSet usedDataSet;
        List<DropZoneItem> dropZoneItems = new List<DropZoneItem>();
        List<DragItem> dragItems = new List<DragItem>();
        int answerCounter;

        ContentManager contentManager;
        Template.Helpers.Localization localization;
        Template.Helpers.AudioManager audioManager;
        AnimHelper animHelper;

        DragItem.Factory dragItemFactory;
        DropZoneItem.Factory dropZoneItemFactory;

        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public int correctPoints;
            public int correctPointsAlt;
            public string defaultQuestionTxtLocaleKey;
            public bool shuffleItems;
            public GameObject dragItemPrefab;
            public GameObject dropZoneItemPrefab;
            public Color dropHoverColor;
            public float endTaskDelay;
        }

        public Settings settings = new Settings();

        public class Factory : PlaceholderFactory<TaskDragUI>
        {
        }

        /// <summary>
        /// Called by Zenject at injection time. CheckReferences collects any items already under
        /// the parents so the first clear removes them.
        /// </summary>
        [Inject]
        public void Construct(
            ContentManager contentManager,
            Template.Helpers.Localization localization,
            Template.Helpers.AudioManager audioManager,
            AnimHelper animHelper,
            DragItem.Factory dragItemFactory,
            DropZoneItem.Factory dropZoneItemFactory)
        {
            this.contentManager = contentManager;
            this.audioManager = audioManager;
            this.localization = localization;
            this.animHelper = animHelper;
            this.dragItemFactory = dragItemFactory;
            this.dropZoneItemFactory = dropZoneItemFactory;
            CheckReferences();
        }

        public override void Init(TaskManager taskManager, Transform parentTransform)
        {
            this.taskManager = taskManager;
            settings = taskManager.settings.taskDragUISettings;
            // currentScore and answerCounter are only reset here, so Init must run before each
            // attempt or CalculateScore would add to the previous total.
            currentScore = 0;
            answerCounter = 0;
        }

        public override void InitData(TaskGenericType taskDataSet, params object[] parameters)
        {
            DragSet newDataSet = taskDataSet as DragSet;
            usedDataSet = newDataSet.CloneJson();
            // Odd-numbered correct matches earn correctPoints and even-numbered ones earn
            // correctPointsAlt, matching CalculateScore. With 5 answers this is (6/2)=3 times
            // correctPoints plus (5/2)=2 times correctPointsAlt.
            totalScore = ((usedDataSet.answers.Count + 1) / 2) * settings.correctPoints + (usedDataSet.answers.Count / 2) * settings.correctPointsAlt;
        }

        public override void CreateNextQuestion()
        {
            // The localized text under defaultQuestionTxtLocaleKey is passed as the fallback when
            // the set's own question text is not used.
            questionTxt.text = usedDataSet.questionText.OrDefault(localization.Txt(settings.defaultQuestionTxtLocaleKey));
            ResetPanelItems();
            CreateDragItems();
            CreateDropZoneItems();
            // Forces the canvas to rebuild its layout, so the new items have their positions
            // before input is unblocked.
            Canvas.ForceUpdateCanvases();
            SetBlocker(false);
        }

        void ResetPanelItems()
        {
            dropZoneParent.gameObject.SetActive(true);
            questionPanel.SetActive(true);
        }

        void CreateDragItems()
        {
            // ClearDragItems also runs clearDropChildren, and it runs here, before
            // CreateDropZoneItems builds the new zones.
            ClearDragItems();
            for (int i = 0; i < usedDataSet.answers.Count; i++)
            {
                dragItems.Add(CreateAndReturnDragItem(i));
            }
            Canvas.ForceUpdateCanvases();
            if (settings.shuffleItems)
            {
                // Only the sibling order in the layout changes; the dragItems list and each item's
                // matchId keep their creation order.
                List<Transform> siblings = dragItems.Select(item => item.transform).ToList();
                siblings.ShuffleSiblings();
            }
        }

        void CreateDropZoneItems()
        {
            ClearDropZoneItems();
            for (int i = 0; i < usedDataSet.answers.Count; i++)
            {
                dropZoneItems.Add(CreateAndReturnDropZoneItem(i));
            }
            Canvas.ForceUpdateCanvases();
            // shuffle order of the drop zones
            if (settings.shuffleItems)
            {
                List<Transform> siblings = dropZoneItems.Select(item => item.transform).ToList();
                siblings.ShuffleSiblings();
            }
        }

        DragItem CreateAndReturnDragItem(int index)
        {
            DragItem dragItem = dragItemFactory.Create();
            dragItem.transform.PositionToParent(dragParent, 1f);
            dragItem.Init(this);
            // The matchId is the answer index plus one. CalculateScore subtracts one to index back
            // into usedDataSet.answers.
            dragItem.UpdateMatchId(index + 1);
            dragItem.UpdateText(usedDataSet.answers[index].sideAText);
            dragItem.UpdateDrag(rootTransform, dragParent);
            dragItem.active = true;
            // The object name pairs this item's number with its partner's side B text, which makes
            // the drop log show the intended match.
            dragItem.name = (index + 1).ToString() + ". " + usedDataSet.answers[index].sideBText;
            return dragItem;
        }

        DropZoneItem CreateAndReturnDropZoneItem(int index)
        {
            DropZoneItem dropZoneItem = dropZoneItemFactory.Create();
            dropZoneItem.transform.PositionToParent(dropZoneParent, 1f);
            dropZoneItem.Init(this);
            dropZoneItem.UpdateMatchId(index + 1);
            // Uses text when sideBImage is empty; otherwise it shows the sprite returned by
            // contentManager for that key and sets no text.
            if (usedDataSet.answers[index].sideBImage.IsNullOrEmpty())
            {
                dropZoneItem.UpdateText(usedDataSet.answers[index].sideBText);
            }
            else
            {
                dropZoneItem.UpdateImage(contentManager.ReturnSprite(usedDataSet.answers[index].sideBImage));
            }
            dropZoneItem.active = true;
            dropZoneItem.name = (index + 1).ToString() + ". " + usedDataSet.answers[index].sideAText;
            return dropZoneItem;
        }

        public void ItemDroppedInZone(DragItem dragItem, DropZoneItem dropZoneItem)
        {
            if (settings.debugOn)
            {
                Debug.Log(dragItem.name + " Dropped on: " + dropZoneItem.name);
            }

            // A drop on an inactive or already filled zone is refused, and the item goes back to
            // its starting parent.
            if (dropZoneItem.active && dropZoneItem.childItem == null)
            {
                // dragItem has a parent zone - remove it first
                if (dragItem.parentZone != null)
                {
                    dragItem.parentZone.childItem = null;
                }
                dropZoneItem.childItem = dragItem;
                dragItem.SetParentZone(dropZoneItem);

                // Deactivate matched items
                dragItem.active = dropZoneItem.active = false;

                // Assign the answer choice of the user
                MatchingItem matchingItem = null;
                // Finds the answer this zone was built from by its content. For an image zone this
                // compares the sprite name with sideBImage; otherwise it compares the zone text
                // with sideBText. If several answers share the same value, the first one gets the
                // player answer; if none match, nothing is recorded.
                if (dropZoneItem.contentImage.sprite != null)
                {
                    matchingItem = usedDataSet.answers.FirstOrDefault(item => item.sideBImage == dropZoneItem.contentImage.sprite.name);
                }
                else
                {
                    matchingItem = usedDataSet.answers.FirstOrDefault(item => item.sideBText == dropZoneItem.txt.text);
                }
                if (matchingItem != null)
                {
                    matchingItem.playerAnswer = dragItem.txt.text;
                }

                taskManager.PlayClickSfx();
                CheckRemainingMatches();
            }
            else
            {
                dragItem.ReturnToStartParent();
            }
            Canvas.ForceUpdateCanvases();
        }

        public void CheckRemainingMatches()
        {
            // The task ends only when every drag item has been placed; any still active returns
            // early.
            bool remainingMacthes = (dragItems.Where(item => item.active).ToList()).Count() > 0;
            if (remainingMacthes)
            {
                return;
            }
            // The task manager is marked as animating for the whole delay before the end.
            taskManager.SetAnimating(true);
            StartCoroutine(EndTaskSeq());
        }

        IEnumerator EndTaskSeq()
        {
            // The timer stops before the wait, so endTaskDelay is not counted as playing time.
            taskManager.StopTimer();
            yield return new WaitForSeconds(settings.endTaskDelay);
            EndTask();
        }

        void EndTask()
        {
            dragParent.gameObject.SetActive(false);
            dropZoneParent.gameObject.SetActive(false);
            questionPanel.SetActive(false);

            CalculateScore();
            taskManager.TaskCompleted(currentScore, totalScore);
        }

        // Untuk skor tiap soal ada nilai
        void CalculateScore()
        {
            foreach (DropZoneItem dropZoneItem in dropZoneItems)
            {
                bool correct = dropZoneItem.matchId == dropZoneItem.childItem.matchId;
                // Writes the result to the answer the zone was created from, whatever the dropped
                // item's own index.
                usedDataSet.answers[dropZoneItem.matchId - 1].isCorrect = correct;
                if (correct)
                {
                    currentScore += (++answerCounter).IsOdd() ? settings.correctPoints : settings.correctPointsAlt;
                }
            }
        }

        bool CheckMatch(DragItem dragItem, DropZoneItem dropZoneItem)
        {
            return dragItem.matchId == dropZoneItem.matchId;
        }

        /// <summary>
        /// The null checks skip entries whose objects have already been destroyed. The list is then
        /// emptied so CreateDragItems starts from none.
        /// </summary>
        public void ClearDragItems()
        {
            foreach (DragItem dragItem in dragItems)
            {
                if (dragItem != null)
                {
                    dragItem.Remove();
                }
            }
            dragItems.Clear();
            if (clearDragChildren != null)
            {
                clearDragChildren.Clear();
            }
            if (clearDropChildren != null)
            {
                clearDropChildren.Clear();
            }
        }

        public void ClearDropZoneItems()
        {
            foreach (DropZoneItem dropZoneItem in dropZoneItems)
            {
                if (dropZoneItem != null)
                {
                    dropZoneItem.Remove();
                }
            }
            dropZoneItems.Clear();
        }

        public override TaskGenericType ReturnUsedDataSet()
        {
            return usedDataSet;
        }

        public override void ShowPanel(bool enable)
        {
            gameObject.SetActive(enable);
        }

        /// <summary>
        /// Replaces both lists with the items already present under the parents at injection time.
        /// </summary>
        void CheckReferences()
        {
            dragItems = dragParent.GetComponentsInChildren<DragItem>().ToList();
            dropZoneItems = dropZoneParent.GetComponentsInChildren<DropZoneItem>().ToList();
        }

    }
}
