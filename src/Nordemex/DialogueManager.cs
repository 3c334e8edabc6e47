/*
 * Turns a base key plus optional parts into one description string and returns the first
 * DialogueSet in the injected settings whose description matches it exactly. The three named
 * helpers only choose the base key and the order of the parts, so stored descriptions must follow
 * that same order. A miss logs a warning and returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Template.Helpers;
using UnityEngine;
using Zenject;

namespace Template.Nordemex
{
    /// <summary>
    /// Data side of the dialogues: picks a DialogueSet from its Settings by a description made of
    /// a base key and the given parts (empty parts left out), joined by keySeparator,
    /// e.g. "unit-intro-1-Anna" or "task-completed-low".
    /// </summary>
    public class DialogueManager
    {
        public Settings settings = new Settings();

        [Serializable]
        public class Settings
        {
            public bool debugOn = false;
            public string keySeparator;
            public string taskCompletedBaseKey;
            public string unitIntroBaseKey;
            public string unitCompletedBaseKey;
            public List<DialogueSet> dialogueSets = new List<DialogueSet>();

            public DialogueSet ReturnDialogueSet(string description)
            {
                // With duplicate descriptions the earliest set in the list wins; no match gives
                // null.
                return dialogueSets.FirstOrDefault(item => item.description == description);
            }
        }

        [Inject]
        public void Construct(Settings settings)
        {
            this.settings = settings;
        }

        public DialogueSet ReturnTaskCompletedDialogueSet(string scoreBand)
        {
            return ReturnDialogueSet(settings.taskCompletedBaseKey, scoreBand);
        }

        public DialogueSet ReturnUnitIntroDialogueSet(string unitId, string mentorName)
        {
            return ReturnDialogueSet(settings.unitIntroBaseKey, unitId, mentorName);
        }

        public DialogueSet ReturnUnitCompletedDialogueSet(string unitId, string bonusType, string mentorName)
        {
            return ReturnDialogueSet(settings.unitCompletedBaseKey, unitId, bonusType, mentorName);
        }

        public DialogueSet ReturnDialogueSet(params string[] keyParts)
        {
            // Null or empty parts are dropped before joining, so with separator "-" a null
            // scoreBand under base key "task-completed" yields just "task-completed" rather than
            // "task-completed-".
            string description = string.Join(settings.keySeparator, keyParts.Where(part => !Tools.IsNullOrEmpty(part)));

            if (settings.debugOn)
                Debug.Log("DialogueSet: " + description);

            DialogueSet dialogueSet = settings.ReturnDialogueSet(description);
            // Callers get null here; DialogueUI then ends the dialogue at once and runs its
            // completion action.
            if (dialogueSet == null)
                Debug.LogWarning("Missing DialogueSet: " + description);

            return dialogueSet;
        }
    }
}
