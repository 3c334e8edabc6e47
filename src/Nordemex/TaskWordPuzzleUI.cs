/*
 * Runs a word-search task: letter items are built from the set's gridLines, and word items from
 * its words, all starting hidden. Letter items forward pointer events here. StartAttempt begins a
 * selection, the dragging handlers grow or trim selectedLetters along one straight line of
 * neighbouring cells, and EndAttempt joins the letters into a string and looks for a matching
 * hidden word. ShowAttemptResultSeq shows the outcome, then CheckRemainingMatches either unblocks
 * input and resumes the timer or ends the task and scores each found word. selectedLetters and
 * wordLineType hold the selection state, and ClearSelection resets both.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using TMPro;
using Zenject;
using Template.Helpers;

namespace Template.Nordemex
{
    public class TaskWordPuzzleUI : TaskGenericUI
    {
        public GameObject questionPanel;
        public TextMeshProUGUI questionTxt;
        public Transform rootTransform;
        public Transform letterParent;
        public Transform wordParent;
        public ClearChildren clearLetterChildren;
        public ClearChildren clearWordChildren;
        /// <summary>
        /// Direction fixed by the second letter of the current selection; it stays none while zero
        /// or one letter is selected.
        /// </summary>
        public WordLineType wordLineType;

        private WordPuzzleSet usedDataSet;
        private int answerCounter;

        private ContentManager contentManager;
        private Localization localization;
        private AudioManager audioManager;
        private AnimHelper animHelper;

        private WordPuzzleLetterItem.Factory letterItemFactory;
        private WordPuzzleWordItem.Factory wordItemFactory;

        public Settings settings = new Settings();
        private List<WordPuzzleWordItem> wordItems = new List<WordPuzzleWordItem>();
        private List<WordPuzzleLetterItem> letterItems = new List<WordPuzzleLetterItem>();
        /// <summary>
        /// Letters of the current attempt in the order they were dragged over; the attempted word
        /// is read in this order.
        /// </summary>
        public List<WordPuzzleLetterItem> selectedLetters = new List<WordPuzzleLetterItem>();

        [Inject]
        public void Construct(ContentManager contentManager, Localization localization, AudioManager audioManager, AnimHelper animHelper, 
            WordPuzzleLetterItem.Factory letterItemFactory, WordPuzzleWordItem.Factory wordItemFactory)
        {
            this.contentManager = contentManager;
            this.audioManager = audioManager;
            this.localization = localization;
            this.animHelper = animHelper;

            this.letterItemFactory = letterItemFactory;
            this.wordItemFactory = wordItemFactory;

            // CheckReferences reads letterParent and wordParent, so both must be assigned before
            // injection calls this method.
            CheckReferences();
        }

        public override void Init(TaskManager taskManager, Transform parentTransform)
        {
            this.taskManager = taskManager;

            settings = taskManager.settings.taskWordPuzzleUISettings;

            // Reset because CalculateScore adds to currentScore instead of assigning it.
            currentScore = 0;
            answerCounter = 0;
        }

        public override void InitData(TaskGenericType taskDataSet, params object[] parameters)
        {
            WordPuzzleSet taskTypeSet = taskDataSet as WordPuzzleSet;

            usedDataSet = taskTypeSet.CloneJson();

            // Maximum score is one correctPoints per word; for example, 4 words at 5 points give
            // 20.
            totalScore = usedDataSet.words.Count * settings.correctPoints;
        }

        public override void CreateNextQuestion()
        {
            // OrDefault is given the localized default question text as the alternative to the
            // set's own text.
            questionTxt.text = usedDataSet.questionText.OrDefault(localization.Txt(settings.defaultQuestionTxtLocaleKey));

            ResetPanelItems();

            // Letters are created inactive and only enabled after both lists are built and the
            // canvas layout has been forced to refresh, so pointer events are ignored until the
            // whole grid exists.
            CreateLetterItems();
            CreateWordItems();

            Canvas.ForceUpdateCanvases();

            ActivateAllLetterItems(true);
            SetBlocker(false);
        }

        private void ResetPanelItems()
        {
            wordParent.gameObject.SetActive(true);
            questionPanel.SetActive(true);
        }

        private void CreateLetterItems()
        {
            ClearLetterItems();

            int rowIndex = 0;
            // Each gridLines entry is one row and each character in it one cell. rowIndex advances
            // even for a null or empty line, so row numbers stay equal to positions in gridLines,
            // which CreateAndReturnLetterItem indexes back into.
            foreach (var item in usedDataSet.gridLines)
            {
                if (!item.IsNullOrEmpty())
                {
                    int columnIndex = 0;
                    foreach (var gridLetter in item)
                    {
                        letterItems.Add(CreateAndReturnLetterItem(rowIndex, columnIndex));
                        columnIndex += 1;
                    }
                }
                rowIndex += 1;
            }

            Canvas.ForceUpdateCanvases();
        }

        private void ActivateAllLetterItems(bool enable)
        {
            foreach (var item in letterItems)
            {
                if (item != null)
                {
                    item.active = enable;
                }
            }
        }

        private void CreateWordItems()
        {
            ClearWordItems();

            int index = 0;

            foreach (var item in usedDataSet.words)
            {
                wordItems.Add(CreateAndReturnWordItem(index++));
            }

            Canvas.ForceUpdateCanvases();
        }

        /// <summary>
        /// Cell text is upper-cased while the object name keeps the original character; for
        /// example, row 0, column 2 holding 'a' shows "A" and is named "1.3 a".
        /// </summary>
        private WordPuzzleLetterItem CreateAndReturnLetterItem(int lineIndex, int columnIndex)
        {
            WordPuzzleLetterItem item = letterItemFactory.Create();

            item.transform.PositionToParent(letterParent);
            item.Init(this);
            item.UpdateIndex(lineIndex, columnIndex);
            item.UpdateText(usedDataSet.gridLines[lineIndex][columnIndex].ToString().ToUpper());
            item.UpdateTempState(WordLetterState.idle);

            item.active = false;
            item.name = (lineIndex + 1).ToString() + "." + (columnIndex + 1).ToString() + " " + usedDataSet.gridLines[lineIndex][columnIndex].ToString();

            return item;
        }

        private WordPuzzleWordItem CreateAndReturnWordItem(int index)
        {
            WordPuzzleWordItem item = wordItemFactory.Create();

            item.transform.PositionToParent(wordParent);
            item.Init(this);
            // Words are displayed as given and start hidden; EndAttempt compares this displayed
            // text with the upper-cased letters.
            item.UpdateText(usedDataSet.words[index]);
            item.UpdateState(WordItemState.hidden);

            item.name = (index + 1).ToString() + ". " + usedDataSet.words[index];

            return item;
        }

        public void StartAttempt(WordPuzzleLetterItem letterItem)
        {
            if (settings.debugOn)
            {
                Debug.Log("Start Attempt: " + letterItem.name);
            }

            //clear previous selection
            ClearSelection();

            letterItem.UpdateTempState(WordLetterState.attempt);
            selectedLetters.Add(letterItem);
        }

        private void ClearSelection()
        {
            if (settings.debugOn)
            {
                Debug.Log("Clear Selection");
            }

            foreach (var item in selectedLetters)
            {
                if (item != null)
                {
                    // A letter already found keeps its found look, because UpdateTempState turns a
                    // request for idle into the letter's lasting state.
                    item.UpdateTempState(WordLetterState.idle);
                }
            }

            selectedLetters.Clear();
            wordLineType = WordLineType.none;
        }

        public void DraggingPointerEnterLetter(WordPuzzleLetterItem letterItem)
        {
            // Ignores letters that are not one of the eight neighbours of the last selected
            // letter, so a fast drag that skips over a cell adds nothing.
            if (selectedLetters.Any() && IsLetterNextToSelected(letterItem, selectedLetters.Last()))
            {
                if (!selectedLetters.Contains(letterItem))
                {
                    // The second letter fixes the direction, and each later letter must lie in
                    // that same direction from the last one; for example, after a horizontal
                    // start, a diagonal step is rejected.
                    if (selectedLetters.Count == 1)
                    {
                        wordLineType = ReturnWordLineType(letterItem);
                        if (settings.debugOn)
                        {
                            Debug.Log("LineType: " + wordLineType.ToString());
                        }

                        AddLetterToAttemptLine(letterItem);
                    }
                    else
                    {
                        WordLineType newLineType = ReturnWordLineType(letterItem);
                        if (newLineType == wordLineType)
                        {
                            AddLetterToAttemptLine(letterItem);
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                else
                {
                    // Re-entering a letter already in the selection trims it: every entry after
                    // that letter is handed to RemoveLetterFromAttemptLine. Because adjacency to
                    // the last letter is checked first, this only happens for a letter next to the
                    // current end.
                    int selectedIndex = selectedLetters.IndexOf(letterItem);

                    for (int i = selectedIndex + 1; i < selectedLetters.Count; i++)
                    {
                        RemoveLetterFromAttemptLine(selectedLetters.GetItemWithIndex(i, true));
                    }
                }
            }
        }

        private void AddLetterToAttemptLine(WordPuzzleLetterItem letterItem)
        {
            if (settings.debugOn)
            {
                Debug.Log("Selected: " + letterItem.name);
            }

            selectedLetters.Add(letterItem);
            letterItem.UpdateTempState(WordLetterState.attempt);
        }

        private void RemoveLetterFromAttemptLine(WordPuzzleLetterItem letterItem)
        {
            if (settings.debugOn)
            {
                Debug.Log("UnSelected: " + letterItem.name);
            }

            selectedLetters.Remove(letterItem);
            letterItem.UpdateTempState(WordLetterState.idle);
        }

        /// <summary>
        /// True when the two cells are at most one row and one column apart, which covers the eight
        /// neighbours and the same cell; for example, (2,3) and (3,4) give true, while (2,3) and
        /// (4,3) give false.
        /// </summary>
        public bool IsLetterNextToSelected(WordPuzzleLetterItem newItem, WordPuzzleLetterItem selectedItem)
        {
            if (newItem.rowIndex == selectedItem.rowIndex && Mathf.Abs(newItem.columnIndex - selectedItem.columnIndex) <= 1)
            {
                return true;
            }

            if (newItem.columnIndex == selectedItem.columnIndex && Mathf.Abs(newItem.rowIndex - selectedItem.rowIndex) <= 1)
            {
                return true;
            }

            return Mathf.Abs(newItem.columnIndex - selectedItem.columnIndex) <= 1 && Mathf.Abs(newItem.rowIndex - selectedItem.rowIndex) <= 1;
        }

        /// <summary>
        /// Direction from the last selected letter to newItem: same row gives hor, and same column
        /// gives ver. Row and column changing with the same sign give diagDown, so last (1,1) to
        /// (2,2) or (0,0); opposite signs give diagUp, so (2,0) or (0,2). Returns none when nothing
        /// is selected.
        /// </summary>
        private WordLineType ReturnWordLineType(WordPuzzleLetterItem newItem)
        {
            WordLineType result = WordLineType.none;

            if (selectedLetters.Any())
            {
                WordPuzzleLetterItem lastItem = selectedLetters.Last();

                if (newItem.rowIndex == lastItem.rowIndex)
                {
                    result = WordLineType.hor;
                }
                else if (newItem.columnIndex == lastItem.columnIndex)
                {
                    result = WordLineType.ver;
                }
                else if ((newItem.rowIndex > lastItem.rowIndex && newItem.columnIndex > lastItem.columnIndex)
                    || (newItem.rowIndex < lastItem.rowIndex && newItem.columnIndex < lastItem.columnIndex))
                {
                    result = WordLineType.diagDown;
                }
                else if ((newItem.rowIndex > lastItem.rowIndex && newItem.columnIndex < lastItem.columnIndex)
                    || (newItem.rowIndex < lastItem.rowIndex && newItem.columnIndex > lastItem.columnIndex))
                {
                    result = WordLineType.diagUp;
                }
            }

            return result;
        }

        public void DraggingPointerExitLetter(WordPuzzleLetterItem letterItem)
        {
            // Only the last selected letter can be dropped on exit, and only while another
            // selected letter is hovered, meaning the pointer has moved back onto the earlier part
            // of the line; leaving in any other direction keeps it.
            if (selectedLetters.Any() && selectedLetters.Contains(letterItem) == true && selectedLetters.Last() == letterItem)
            {
                List<WordPuzzleLetterItem> tempItems = selectedLetters.ToList();
                tempItems.Remove(letterItem);

                WordPuzzleLetterItem item = tempItems.FirstOrDefault(letter => letter.hover);

                if (item != null)
                {
                    RemoveLetterFromAttemptLine(letterItem);
                }
            }
        }

        public void PointerUpOnLetter(WordPuzzleLetterItem letterItem)
        {
            // A press and release on one letter without extending the selection leaves a single
            // selected letter, which is cleared here.
            if (selectedLetters.Contains(letterItem) == true && selectedLetters.Count == 1)
            {
                RemoveLetterFromAttemptLine(letterItem);
            }
        }

        public void EndAttempt()
        {
            // The timer is paused before anything else; on timeout the method returns with the
            // timer still paused and the selection left as it is.
            taskManager.PauseTimer(true);

            if (taskManager.IsOutOfTime())
            {
                return;
            }

            // Input stays blocked until CheckRemainingMatches unblocks it or the task ends.
            SetBlocker(true);

            string selectedWord = ReturnSelectionToWord();
            // Only a hidden word can match, so finding a word again scores nothing, and a word
            // listed twice must be found twice. Matching is exact, so letters selected in reverse
            // order do not match.
            var selectedItem = ReturnWord(selectedWord, WordItemState.hidden);

            bool selectionIsCorrect = selectedItem != null;

            if (selectionIsCorrect)
            {
                // When this is the last hidden word, the timer stops at once, before the feedback
                // delays. The word is marked found here, before the coroutine starts, so
                // CheckRemainingMatches already counts it.
                if (RemainingWordsCount(WordItemState.hidden) == 1)
                {
                    taskManager.StopTimer();
                }

                selectedItem.UpdateState(WordItemState.found);
            }

            StartCoroutine(ShowAttemptResultSeq(selectionIsCorrect, selectedItem));
        }

        private IEnumerator ShowAttemptResultSeq(bool correct, WordPuzzleWordItem wordItem)
        {
            // The found or wrong look is first only a temporary state. After attemptFeedbackDelay,
            // correct letters become lasting found letters, so ClearSelection's reset to idle
            // leaves them found while wrong letters return to idle.
            UpdateLettersState(correct ? WordLetterState.found : WordLetterState.wrong, selectedLetters);

            yield return new WaitForSeconds(settings.attemptFeedbackDelay);

            if (correct)
            {
                SetLettersState(WordLetterState.found, selectedLetters);
            }

            ClearSelection();

            yield return new WaitForSeconds(settings.endFeedbackDelay);
            CheckRemainingMatches();
        }

        public void CheckRemainingMatches()
        {
            bool finished = RemainingWordsCount(WordItemState.hidden) == 0;

            // With no hidden word left, the task ends after endTaskDelay; otherwise input and the
            // timer resume for the next attempt.
            if (finished)
            {
                taskManager.SetAnimating(true);
                StartCoroutine(EndTaskSeq());
            }
            else
            {
                SetBlocker(false);
                taskManager.PauseTimer(false);
            }
        }

        private int RemainingWordsCount(WordItemState state)
        {
            return wordItems.Where(item => item.state == state).ToList().Count;
        }

        /// <summary>
        /// Changes only what each letter shows, whereas SetLettersState below also sets the
        /// letter's lasting state.
        /// </summary>
        private void UpdateLettersState(WordLetterState state, List<WordPuzzleLetterItem> letterItems)
        {
            if (letterItems != null && letterItems.Any())
            {
                foreach (var item in letterItems)
                {
                    if (item != null)
                    {
                        item.UpdateTempState(state);
                    }
                }
            }
        }

        private void SetLettersState(WordLetterState state, List<WordPuzzleLetterItem> letterItems)
        {
            if (letterItems != null && letterItems.Any())
            {
                foreach (var item in letterItems)
                {
                    if (item != null)
                    {
                        item.SetState(state);
                    }
                }
            }
        }

        /// <summary>
        /// Joins the displayed, upper-cased letter texts in selection order; for example, C, A, T
        /// selected in that order gives "CAT".
        /// </summary>
        private string ReturnSelectionToWord()
        {
            string word = string.Empty;

            foreach (var item in selectedLetters)
            {
                if (item != null)
                {
                    word += item.txt.text;
                }
            }

            return word;
        }

        private WordPuzzleWordItem ReturnWord(string word, WordItemState state)
        {
            return wordItems.FirstOrDefault(item => item.txt.text == word && item.state == state) ;
        }

        private IEnumerator EndTaskSeq()
        {
            taskManager.StopTimer();

            yield return new WaitForSeconds(settings.endTaskDelay);

            EndTask();
        }

        private void EndTask()
        {
            letterParent.gameObject.SetActive(false);
            wordParent.gameObject.SetActive(false);
            questionPanel.SetActive(false);

            // Scores found words only: 3 of 4 words found at 5 points add 15 to currentScore,
            // reported against 20.
            CalculateScore();

            taskManager.TaskCompleted(currentScore, totalScore);
        }

        private void CalculateScore()
        {
            foreach (var item in wordItems)
            {
                currentScore += item.state == WordItemState.found ? settings.correctPoints : 0;
            }
        }

        private bool CheckMatch(DragItem dragItem, DropZoneItem dropZoneItem)
        {
            return dragItem.matchId == dropZoneItem.matchId;
        }

        /// <summary>
        /// Destroys every tracked letter item, clears the list, then calls the ClearChildren helper
        /// when one is assigned.
        /// </summary>
        public void ClearLetterItems()
        {
            foreach (var item in letterItems)
            {
                if (item != null)
                {
                    item.Remove();
                }
            }

            letterItems.Clear();

            if(clearLetterChildren != null)
            {
                clearLetterChildren.Clear();
            }

        }

        public void ClearWordItems()
        {
            foreach (var item in wordItems)
            {
                if (item != null)
                {
                    item.Remove();
                }
            }

            wordItems.Clear();

            if (clearWordChildren != null)
            {
                clearWordChildren.Clear();
            }
        }

        public override TaskGenericType ReturnUsedDataSet()
        {
            return usedDataSet;
        }

        public override void ShowPanel(bool enable)
        {
            gameObject.SetActive(enable);
        }

        private void CheckReferences()
        {
            // Fills the lists with items already present under the parents, so ClearLetterItems
            // and ClearWordItems destroy them before new ones are built.
            letterItems = letterParent.GetComponentsInChildren<WordPuzzleLetterItem>().ToList();
            wordItems = wordParent.GetComponentsInChildren<WordPuzzleWordItem>().ToList();
        }

        [System.Serializable]
        public class Settings
        {
            public bool debugOn;

            public int correctPoints;
            public string defaultQuestionTxtLocaleKey;

            public GameObject letterItemPrefab;
            public GameObject wordItemPrefab;

            /// <summary>
            /// Delays in seconds: attemptFeedbackDelay shows an attempt's result, endFeedbackDelay
            /// follows the cleared selection, and endTaskDelay comes before the task ends.
            /// </summary>
            public float attemptFeedbackDelay;
            public float endFeedbackDelay;
            public float endTaskDelay;

            /// <summary>
            /// Sprite sets are looked up by the name of a WordItemState or WordLetterState value,
            /// such as "found".
            /// </summary>
            public SpriteSetList wordSprites = new SpriteSetList();
            public SpriteSetList letterSprites = new SpriteSetList();
        }

        public class Factory : PlaceholderFactory<TaskWordPuzzleUI> { }
    }
}
