/*
 * Runs the mentor selection screen from opening to confirmation. PrepareAndShow rebuilds one card
 * per mentor set in MentorManager, resets the selection, stores the action to run afterwards and
 * shows the player's avatar. A card's toggle calls ItemSelected, which remembers the card and
 * shows that mentor's welcome line and the OK button. OkButtonClicked commits the choice to
 * MentorManager and starts a timed closing sequence that hides the panel and then invokes the
 * stored NextAction. The interaction blocker is lifted on show and raised on confirm.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Template.Helpers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Nordemex
{
    public class MentorSelectUI : MonoBehaviour
    {
        public Transform mentorItemParent;
        public DialogueItem mentorDialogue;
        public DialogueItem playerDialogue;
        public Button okButton;
        public ClearChildren clearItems;
        public ToggleGroup toggleGroup;
        public GameObject interactionBlocker;

        public List<MentorSelectItem> mentorSelectItems = new List<MentorSelectItem>();
        /// <summary>
        /// Last selected card. The OK button is shown only by ItemSelected, after this has been
        /// set.
        /// </summary>
        private MentorSelectItem currentMentorSelectItem;
        /// <summary>
        /// Callback run at the end of the closing sequence; replaced on each PrepareAndShow.
        /// </summary>
        private NextAction nextAction;

        public Settings settings;
        [Serializable]
        public class Settings
        {
            public bool debugOn = false;
            public GameObject mentorSelectItemPrefab;
            public string clickSfx;
            public float completedDelay;
            public string completedMentorDialogueLocaleKey;
        }

        private MentorManager mentorManager;
        private AvatarManager avatarManager;
        private Localization localization;
        private AudioManager audioManager;
        private MentorSelectItem.Factory mentorSelectItemFactory;

        [Inject]
        public void Construct(Settings settings, MentorManager mentorManager, AvatarManager avatarManager, Localization localization, AudioManager audioManager, MentorSelectItem.Factory mentorSelectItemFactory)
        {
            this.settings = settings;
            this.mentorManager = mentorManager;
            this.avatarManager = avatarManager;
            this.localization = localization;
            this.audioManager = audioManager;
            this.mentorSelectItemFactory = mentorSelectItemFactory;

            CheckReferences();
        }

        public void PrepareAndShow(NextAction nextAction)
        {
            if (settings.debugOn)
                Debug.Log("Show Mentor selection");
            
            // Order matters: old cards go before new ones are made. Selection is reset after
            // creation, so fresh cards start off and the OK button and mentor dialogue start
            // hidden.
            ClearItems();
            CreateItems();
            ResetSelection();
            SetNextAction(nextAction);
            UpdatePlayerDialogue(avatarManager.ReturnCurrentAvatarSprite());
            ShowPanel(true);
            SetInteraction(true);
        }

        public void ClearItems()
        {
            // Tracked cards are destroyed first, then clearItems.Clear() runs, and finally the
            // list is emptied so later resets don't reach the removed cards.
            foreach (MentorSelectItem mentorSelectItem in mentorSelectItems)
            {
                if (mentorSelectItem != null)
                    mentorSelectItem.Remove();
            }
            clearItems.Clear();
            mentorSelectItems.Clear();
        }

        public void CreateItems()
        {
            foreach (MentorSet mentorSet in mentorManager.settings.mentorSets)
            {
                CreateItem(mentorSet);
            }
        }

        public void CreateItem(MentorSet mentorSet)
        {
            MentorSelectItem mentorSelectItem = mentorSelectItemFactory.Create();
            // Each card is parented under mentorItemParent and named after its mentor, in the
            // order of MentorManager's list.
            mentorSelectItem.transform.PositionToParent(mentorItemParent);
            mentorSelectItem.UpdateItem(mentorSet);
            // Sharing one ToggleGroup keeps at most one card on at a time.
            mentorSelectItem.SetToggleGroup(toggleGroup);
            mentorSelectItem.gameObject.name = mentorSet.name;
            mentorSelectItems.Add(mentorSelectItem);
        }

        public void ResetSelection()
        {
            foreach (MentorSelectItem mentorSelectItem in mentorSelectItems)
            {
                if (mentorSelectItem != null)
                    mentorSelectItem.ResetSelection();
            }
            ShowOkButton(false);
            ShowMentorDialogue(false);
            if (playerDialogue != null)
                playerDialogue.Show(true);
        }

        public void SetNextAction(NextAction nextAction)
        {
            this.nextAction = nextAction;
        }

        public void ItemSelected(MentorSelectItem mentorSelectItem)
        {    
            if (settings.debugOn)
                Debug.Log("Selected: " + mentorSelectItem.mentorSet.name);

            currentMentorSelectItem = mentorSelectItem;

            // Shows the chosen mentor's welcome text and dialogue portrait; picking another card
            // overwrites both.
            UpdateMentorDialogue(localization.Txt(mentorSelectItem.mentorSet.welcomeLocaleKey), mentorSelectItem.mentorSet.dialogueSprite);

            audioManager.PlayEffectClip(0, settings.clickSfx);

            ShowMentorDialogue(true);

            ShowOkButton(true);
        }

        public void UpdatePlayerDialogue(Sprite sprite)
        {
            if (playerDialogue != null)
                playerDialogue.UpdateAvatarImage(sprite);
        }

        public void UpdateMentorDialogue(string text, Sprite sprite)
        {
            mentorDialogue.UpdateDialogueTxt(text);

            mentorDialogue.UpdateAvatarImage(sprite);

        }

        public void OkButtonClicked()
        {
            // The blocker goes up first, so further clicks are held off during the closing delay.
            SetInteraction(false);
            // MentorManager looks the name up again in its own list, the same list the cards were
            // built from; with duplicate names the first set of that name is chosen.
            mentorManager.SelectMentor(currentMentorSelectItem.mentorSet.name);
            audioManager.PlayEffectClip(0, settings.clickSfx);

            playerDialogue.Show(false);
            ShowOkButton(false);

            // The coroutine is started by its method name as a string, so renaming CompletedSeq
            // breaks this call without a compile error.
            StartCoroutine("CompletedSeq");
        }

        IEnumerator CompletedSeq()
        {
            mentorDialogue.UpdateDialogueTxt(localization.Txt(settings.completedMentorDialogueLocaleKey));

            // WaitForSeconds counts scaled time, so a zero time scale holds the panel open.
            yield return new WaitForSeconds(settings.completedDelay);

            // The panel hides before the next action runs, so that action starts with the
            // selection screen closed.
            ShowPanel(false);

            if (nextAction != null)
                nextAction.InvokeAction();
        }

        public void ShowPanel(bool enable)
        {
            gameObject.SetActive(enable);
        }

        public void ShowMentorDialogue(bool enable)
        {
            if (mentorDialogue != null)
                mentorDialogue.Show(enable);
        }

        public void ShowOkButton(bool enable)
        {
            if (okButton != null)
                okButton.gameObject.SetActive(enable);
        }

        public void SetInteraction(bool enable)
        {
            if (interactionBlocker != null)
                interactionBlocker.SetActive(!enable);
        }

        void CheckReferences()
        {
            // Collects cards already present under the parent at injection, so the first
            // ClearItems removes them too.
            mentorSelectItems = mentorItemParent.ReturnChildListMonoBehaviour<MentorSelectItem>();
        }
    }
}
