/*
 * One selectable mentor card in the selection screen, created by MentorSelectUI through its
 * Zenject factory. UpdateItem stores the MentorSet and fills in the picture and localized
 * description. The Toggle, placed in the UI's ToggleGroup, reports selection back to
 * MentorSelectUI, and hovering shows or hides the description panel.
 */
using Template.Helpers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Template.Nordemex
{
    public class MentorSelectItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Image mentorImage;
        public Toggle toggle;
        public GameObject subTxtPanel;
        public TMPro.TextMeshProUGUI subTxt;

        [HideInInspector]
        public MentorSet mentorSet;

        private MentorSelectUI mentorSelectUI;
        private Localization localization;

        [Inject]
        public void Construct(MentorSelectUI mentorSelectUI, Localization localization)
        {
            this.mentorSelectUI = mentorSelectUI;
            this.localization = localization;
        }

        public void ResetSelection()
        {
            if (toggle != null)
                toggle.isOn = false;

            // Also hides the description panel, so the card starts with only the picture showing.
            ShowSubTxtPanel(false);
        }

        public void SetToggleGroup(ToggleGroup toggleGroup)
        {
            toggle.group = toggleGroup;
        }

        public void UpdateItem(MentorSet mentorSet)
        {
            this.mentorSet = mentorSet;

            UpdateMentorImage(mentorSet.fullSprite);
            
            UpdateSubTxt(localization.Txt(mentorSet.descriptionLocaleKey));
        }

        public void UpdateMentorImage(Sprite sprite)
        {
            Tools.UpdateSprite(mentorImage, sprite);
        }

        public void UpdateSubTxt(string txt)
        {
            subTxt.text = txt;
        }

        public void ShowSubTxtPanel(bool enable)
        {
            if (subTxtPanel != null)
                subTxtPanel.SetActive(enable);
        }

        /// <summary>
        /// Only a change to on is forwarded. When the ToggleGroup turns another card on, or
        /// ResetSelection turns this one off, false arrives and nothing is reported, so each choice
        /// raises a single selection.
        /// </summary>
        public void ToggleClicked(bool isOn)
        {
            if (isOn)
                mentorSelectUI.ItemSelected(this);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // The description panel follows the pointer: it opens on enter and closes on exit.
            if (!subTxtPanel.activeSelf)
                ShowSubTxtPanel(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (subTxtPanel.activeSelf)
                ShowSubTxtPanel(false);
        }

        public void Remove()
        {
            // Unity destroys the GameObject at the end of the frame, so the card stays under its
            // parent until then.
            Destroy(gameObject);
        }

        /// <summary>
        /// Zenject factory that creates cards with their dependencies injected;
        /// MentorSelectUI.CreateItem uses it.
        /// </summary>
        public class Factory : PlaceholderFactory<MentorSelectItem>
        { }
    }
}
