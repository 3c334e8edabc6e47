/*
 * Shows a conversation one bubble at a time. CreateDialogueSet resets state and shows the first
 * line, and each next click appends a factory-built bubble with the speaker's sprite and localized
 * text. Running past the last line, or skipping, calls DialogueCompleted. That clears dialogueSet,
 * which turns later clicks into no-ops, optionally hides the panel and then invokes the stored
 * action. Bubbles are tracked in dialogueItems so that the next dialogue, or a hide, can destroy
 * them.
 */
using System;
using System.Collections.Generic;
using Template.Helpers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Nordemex
{
    /// <summary>
    /// Plays a DialogueSet line by line: each line becomes a DialogueItem (speaker avatar + localized
    /// text) under itemParent; the next button adds the next line, and after the last one the panel
    /// runs the NextAction it was given (null allowed).
    /// </summary>
    public class DialogueUI : MonoBehaviour
    {
        public Transform itemParent;
        public Image background;
        public Button skipButton;
        public DialogueItem playerDialogue;

        /// <summary>
        /// Every bubble created for the current dialogue, kept so ClearItems can destroy them
        /// later.
        /// </summary>
        public List<DialogueItem> dialogueItems = new List<DialogueItem>();
        private DialogueSet dialogueSet;
        private int lineIndex;
        private NextAction nextAction;
        private bool hideOnCompleted;

        public Settings settings = new Settings();
        [Serializable]
        public class Settings
        {
            public bool debugOn = false;
            public GameObject dialogueItemPrefab;
            public string clickSfx;
            public Sprite bossSprite;
        }

        private DialogueManager dialogueManager;
        private MentorManager mentorManager;
        private AvatarManager avatarManager;
        private Localization localization;
        private AudioManager audioManager;
        private DialogueItem.Factory dialogueItemFactory;

        [Inject]
        public void Construct(Settings settings, DialogueManager dialogueManager, MentorManager mentorManager, AvatarManager avatarManager, Localization localization, AudioManager audioManager, DialogueItem.Factory dialogueItemFactory)
        {
            this.settings = settings;
            this.dialogueManager = dialogueManager;
            this.mentorManager = mentorManager;
            this.avatarManager = avatarManager;
            this.localization = localization;
            this.audioManager = audioManager;
            this.dialogueItemFactory = dialogueItemFactory;
        }

        /// <summary>
        /// Plays the DialogueSet whose description is dialogueKey (DialogueManager.Settings.dialogueSets).
        /// </summary>
        public void CreateDialogue(string dialogueKey, NextAction onCompleted, bool showBackground, bool showSkipButton, bool showPlayer, bool hideOnCompleted)
        {
            CreateDialogueSet(dialogueManager.ReturnDialogueSet(dialogueKey), onCompleted, showBackground, showSkipButton, showPlayer, hideOnCompleted);
        }

        /// <param name="showBackground">background image behind the dialogue (the game intro runs before the map is shown)</param>
        /// <param name="showSkipButton">skip button that ends the dialogue at once</param>
        /// <param name="showPlayer">the player's avatar beside the dialogue</param>
        /// <param name="hideOnCompleted">hide the panel after the last line, before onCompleted runs</param>
        public void CreateDialogueSet(DialogueSet dialogueSet, NextAction onCompleted, bool showBackground, bool showSkipButton, bool showPlayer, bool hideOnCompleted)
        {
            if (settings.debugOn)
                Debug.Log("Dialogue: " + (dialogueSet != null ? dialogueSet.description : "none"));

            // Fields are set before NextLine because a null or empty set completes immediately
            // inside it, and DialogueCompleted reads nextAction and hideOnCompleted.
            this.dialogueSet = dialogueSet;
            this.nextAction = onCompleted;
            this.hideOnCompleted = hideOnCompleted;
            lineIndex = -1;

            // Removes bubbles left from the previous dialogue, which stay when that one ran with
            // hideOnCompleted false.
            ClearItems();
            ShowBackground(showBackground);
            ShowSkipButton(showSkipButton);
            UpdatePlayerDialogue(showPlayer);
            ShowPanel(true);

            NextLine();
        }

        public void NextButtonClicked()
        {
            // Null after completion or before any dialogue, so extra clicks neither add bubbles
            // nor run the completion action twice.
            if (dialogueSet == null)
                return;

            audioManager.PlayEffectClip(0, settings.clickSfx);
            NextLine();
        }

        public void SkipButtonClicked()
        {
            if (dialogueSet == null)
                return;

            audioManager.PlayEffectClip(0, settings.clickSfx);
            DialogueCompleted();
        }

        void NextLine()
        {
            lineIndex++;

            if (dialogueSet != null && lineIndex < dialogueSet.lines.Count)
                CreateItem(dialogueSet.lines[lineIndex]);
            else
                DialogueCompleted();
        }

        void CreateItem(DialogueSet.Line line)
        {
            DialogueItem dialogueItem = dialogueItemFactory.Create();
            // Reparents under itemParent at zero local position and unit scale; SetParent appends
            // it as the last child, so bubbles stack in creation order.
            dialogueItem.transform.PositionToParent(itemParent);
            dialogueItem.UpdateAvatarImage(ReturnSpeakerSprite(line.speaker));
            dialogueItem.UpdateDialogueTxt(localization.Txt(line.localeKey));
            dialogueItem.Show(true);
            dialogueItems.Add(dialogueItem);
        }

        void DialogueCompleted()
        {
            // Cleared before the action runs, so an action that starts another dialogue through
            // CreateDialogueSet keeps its new set instead of having it wiped.
            dialogueSet = null;

            // With hideOnCompleted false the bubbles and panel stay visible after the last line,
            // though clicks are then ignored.
            if (hideOnCompleted)
            {
                ClearItems();
                ShowPanel(false);
            }

            if (nextAction != null)
                nextAction.InvokeAction();
        }

        Sprite ReturnSpeakerSprite(DialogueSet.Speaker speaker)
        {
            MentorSet mentorSet = mentorManager.ReturnCurrentMentorSet();

            // Player lines use the current avatar and boss lines the configured sprite. Every
            // other speaker gets the current mentor's dialogue sprite, or null when no mentor set
            // is returned, which leaves the bubble image without a sprite.
            return speaker == DialogueSet.Speaker.player ? avatarManager.ReturnCurrentAvatarSprite() :
                speaker == DialogueSet.Speaker.boss ? settings.bossSprite :
                mentorSet != null ? mentorSet.dialogueSprite : null;
        }

        public void ClearItems()
        {
            foreach (DialogueItem dialogueItem in dialogueItems)
            {
                // Unity compares destroyed objects equal to null, so entries destroyed elsewhere
                // are skipped; Destroy itself takes effect at the end of the frame.
                if (dialogueItem != null)
                    Destroy(dialogueItem.gameObject);
            }
            dialogueItems.Clear();
        }

        public void UpdatePlayerDialogue(bool enable)
        {
            if (playerDialogue != null)
            {
                // The avatar is refreshed only when showing, so it matches the current avatar each
                // time a dialogue enables it.
                if (enable)
                    playerDialogue.UpdateAvatarImage(avatarManager.ReturnCurrentAvatarSprite());
                playerDialogue.Show(enable);
            }
        }

        public void ShowBackground(bool enable)
        {
            if (background != null)
                background.gameObject.SetActive(enable);
        }

        public void ShowSkipButton(bool enable)
        {
            if (skipButton != null)
                skipButton.gameObject.SetActive(enable);
        }

        public void ShowPanel(bool enable)
        {
            gameObject.SetActive(enable);
        }
    }
}
