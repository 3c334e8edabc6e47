/*
 * Data shapes for training tasks, grouped by kind into one list per kind inside TaskSets. Every
 * set type extends TaskGenericType for its ids, intro and feedback text and time limit, and
 * question types that record a player's answer extend QuestionGenericType. Fields marked
 * NonSerialized hold per-play state, such as the player's answer and whether it was right. They
 * are left out of serialized data, so they start empty after loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Template.Helpers;

namespace Template.Nordemex
{
    [Serializable]
    public class TaskSets
    {
        public List<TrueFalseSet>            trueFalseSets = new List<TrueFalseSet>();
        public List<MultipleChoiceSet>       multipleChoiceSets = new List<MultipleChoiceSet>();
        public List<DecisionTreeSet>         decisionTreeSets = new List<DecisionTreeSet>();
        public List<MemorySet>               memorySets = new List<MemorySet>();
        public List<DragSet>                 dragSets = new List<DragSet>();
        public List<WordPuzzleSet>           wordPuzzleSets = new List<WordPuzzleSet>();
    }

    [Serializable]
    public class TaskGenericType
    {
        /// <summary>
        /// This is not read from data, so a set's kind comes from the TaskSets list it was loaded
        /// into unless code sets this field.
        /// </summary>
        [NonSerialized]
        public string                   taskTypeSet;
        public int                      taskId;
        public int                      levelId;
        public int                      categoryId;
        public string                   introText;
        public string                   feedbackText;
        public int                      timeLimit;
    }

    [Serializable]
    public class QuestionGenericType
    {
        [NonSerialized]
        public string                   playerAnswer;
        [NonSerialized]
        public bool                     playerAnswerCorrect;
    }

    [Serializable]
    public class TrueFalseSet : TaskGenericType
    {
        public List<TrueFalseQuestion>  questions = new List<TrueFalseQuestion>();              
    }

    [Serializable]
    public class TrueFalseQuestion : QuestionGenericType
    {
        public string                   questionText;
        public bool                     isCorrect;
        public string                   feedbackText;
        public string                   feedbackTextWrong;               
    }

    [Serializable]
    public class MultipleChoiceSet : TaskGenericType
    {
        public List<MultipleChoiceQuestion> questions = new List<MultipleChoiceQuestion>();
    }

    [Serializable]
    public class MultipleChoiceQuestion : QuestionGenericType
    {
        public string                     questionText;
        public string                     questionImage;
        public string                     feedbackText;
        /// <summary>
        /// Any number of answers can be flagged isCorrect; nothing here limits it to one.
        /// </summary>
        public List<MultipleChoiceAnswer> answers = new List<MultipleChoiceAnswer>();
    }

    [Serializable]
    public class MultipleChoiceAnswer
    {
        public string                   answerText;
        public bool                     isCorrect;
    }

    [Serializable]
    public class DecisionTreeSet : TaskGenericType
    {
        public List<DecisionTreeQuestion>   questions = new List<DecisionTreeQuestion>();
     
    }


    /// <summary>
    /// Unlike the other question types this one does not extend QuestionGenericType, so it has no
    /// player answer fields; scoring sits on each answer through answerScore.
    /// </summary>
    [Serializable]
    public class DecisionTreeQuestion
    {
        public int                          questionId;
        public string                       questionText;
        public List<DecisionTreeAnswer>     answers = new List<DecisionTreeAnswer>();
       
    }

    [Serializable]
    public class DecisionTreeAnswer
    {
        public string                       answerText;
        public int                          targetQuestionId;
        public string                       feedbackText;
        public int                          answerScore;
    }
    
    [Serializable]
    public class MemorySet : TaskGenericType
    {
        public string                   questionText;
        public List<MatchingItem>       answers = new List<MatchingItem>();
    }
    
    /// <summary>
    /// Shared by MemorySet and DragSet, which have the same shape; the B side may carry text or an
    /// image reference, and the per-play answer state lives on the item itself.
    /// </summary>
    [Serializable]
    public class MatchingItem
    {
        public string                   sideAText;
        public string                   sideBText;
        public string                   sideBImage;
        public string                   feedbackText;
        [NonSerialized]
        public bool                     isCorrect;
        [NonSerialized]
        public string                   playerAnswer;
    }

    [Serializable]
    public class DragSet : TaskGenericType
    {
        public string                   questionText;
        public List<MatchingItem>       answers = new List<MatchingItem>();
    }

    [Serializable]
    public class WordPuzzleSet : TaskGenericType
    {
        public string                   questionText;
        /// <summary>
        /// Words and grid rows are plain strings; nothing here checks their lengths or whether the
        /// words appear in the grid.
        /// </summary>
        public List<string>             words = new List<string>();
        public List<string>             gridLines = new List<string>();
    }
}
