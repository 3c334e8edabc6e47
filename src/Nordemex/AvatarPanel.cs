/*
 * Runs a paged avatar picker. InitAvatarList sorts the avatars by their order value and works out
 * the page count. CreatePageItems then clears the panel and spawns one AvatarItem through the
 * factory for each avatar on the requested page, marking the one whose id matches selectedAvatar.
 * Item clicks come back into AvatarClicked, which plays a click sound and moves the selection
 * marker. The previous and next buttons rebuild the page, and OK can close the panel and run the
 * optional NextAction set by SetNextAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Template.Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Nordemex
{
    public class AvatarPanel : MonoBehaviour
    {
        public Transform itemParent;
        public ClearChildren clearChildren;
        public Button okButton, cancelButton;
        public TextMeshProUGUI pageTxt;

        /// <summary>
        /// Used currently only on the edit profile gui(NextAction for OkButton)
        /// </summary>
        NextAction nextAction;
        /// <summary>
        /// Stays false until SetNextAction is called, so until then OK leaves the panel open.
        /// </summary>
        bool okButtonClosesPanel;

        public Settings settings = new Settings();
        public List<AvatarItem> avatarItems = new List<AvatarItem>();
        AvatarItem selectedAvatarItem;
        [HideInInspector]
        public AvatarOptions.Avatar selectedAvatar = new AvatarOptions.Avatar();
        List<AvatarOptions.Avatar> avatarList;
        AvatarManager avatarManager;
        AudioManager audioManager;
        AvatarItem.Factory avatarItemFactory;

        public int activePageIndex, totalPages;

        [Inject]
        public void Construct(Settings settings, AvatarManager avatarManager, AudioManager audioManager, AvatarItem.Factory avatarItemFactory)
        {
            this.settings = settings;
            this.avatarManager = avatarManager;
            this.audioManager = audioManager;
            this.avatarItemFactory = avatarItemFactory;
        }

        public void LoadAvatarOptions(AvatarOptions avatarOptions)
        {
            avatarManager.avatarOptions = avatarOptions;
        }

        public void SetNextAction(NextAction nextAction, bool okButtonClosesPanel = true)
        {
            this.nextAction = nextAction;
            this.okButtonClosesPanel = okButtonClosesPanel;
        }

        public void CreateAvatars()
        {
            // Uses the avatars from the manager's settings, preselects the manager's current
            // avatar and shows the first page.
            InitAvatarList(avatarManager.settings.avatarOptions.avatars, avatarManager.curAvatar);
            CreatePageItems(0);
        }

        public void InitAvatarList(List<AvatarOptions.Avatar> avatarList, AvatarOptions.Avatar selectedAvatar)
        {
            this.avatarList = avatarList.OrderBy(item => item.order).ToList();
            // Takes the passed avatar if there is one, otherwise keeps the current selection,
            // otherwise creates an empty avatar.
            this.selectedAvatar = selectedAvatar ?? this.selectedAvatar ?? new AvatarOptions.Avatar();

            // With itemsPerPage at zero the page count keeps its old value, which on a first open
            // is 0, so CreatePageItems(0) then only logs a warning.
            if (settings.itemsPerPage != 0)
            { 
                //using page/itemsPerPage to get the correct number of pages, % operator returns the remainder -> If there are even 1 remaining option, add an extra page - 1 remaining option -> needs 2 pages
                totalPages = avatarList.Count / settings.itemsPerPage + (avatarList.Count % settings.itemsPerPage > 0 ? 1 : 0);
            }
            // Passes the zero-based activePageIndex here, while CreatePageItems passes the index
            // plus 1.
            UpdatePageText(activePageIndex);
        }

        void UpdatePageText(int activePage)
        {
            // Builds the text as page, separator, total; with a separator of "/" and page 2 of 3
            // it reads "2/3".
            Tools.UpdateText(pageTxt, activePage + settings.pageTextSeparator + totalPages);
        }

        public void CreatePageItems(int pageIndex)
        {
            // Also rejects index 0 when totalPages is 0. A refused index leaves the current items
            // and activePageIndex untouched.
            if (pageIndex > totalPages - 1)
            {
                Debug.LogWarning("Invalid avatar panel page index: " + pageIndex);
                return;
            }
            //clear panel
            ClearPanel();

            //update values
            activePageIndex = pageIndex;
            UpdatePageText(activePageIndex + 1);

            //current page items
            int firstItemIndex = pageIndex * settings.itemsPerPage;
            // Caps the last page: with 7 avatars at 3 per page, page index 2 starts at item 6 and
            // gets min(3, 1) = 1 item.
            int itemCount = Mathf.Min(settings.itemsPerPage, avatarList.Count - firstItemIndex);
            for(int i = 0; i < itemCount; i++)
            { 
                CreateAvatarItem(avatarList[firstItemIndex + i]);
            } 
        }

        public void ClearPanel()
        {
            clearChildren.Clear();
            avatarItems.Clear();
        }

        public void CreateAvatarItem(AvatarOptions.Avatar avatar)
        {
            AvatarItem avatarItem = avatarItemFactory.Create();

            avatarItem.transform.SetParent(itemParent, false);
            avatarItem.UpdateAvatarItem(avatar);
            avatarItem.SelectItem(avatar.id == selectedAvatar.id);

            avatarItems.Add(avatarItem);
        }

        public void AvatarClicked(AvatarItem clickedItem)
        {
            if (settings.debugOn)
            {
                Debug.Log("AvatarItem clicked: " + clickedItem.settings.avatar.name);
            }
            audioManager.PlayEffectClip(0, settings.clickSfx);
            SelectAvatarItem(clickedItem);
        }


        public void SelectAvatarItem(AvatarItem clickedItem)
        {
            // Clicking the avatar that is already selected does nothing, not even moving the
            // marker.
            if (selectedAvatar != null && clickedItem.settings.avatar.id == selectedAvatar.id)
                return;

            selectedAvatarItem = clickedItem;
            selectedAvatar = clickedItem.settings.avatar;

            foreach (AvatarItem item in avatarItems)
            {
                // Skips null entries, which for Unity objects also covers destroyed items.
                if (item != null)
                    item.SelectItem(item == clickedItem);
            }
        }

        public void PrevPageButtonClicked()
        {
            audioManager.PlayEffectClip(0, settings.clickSfx);

            if (activePageIndex <= 0)
            {
                if (settings.debugOn)
                {
                    Debug.Log("Active Page index: " + activePageIndex + ", no previous page");
                }
                return;
            }
            // Decrements activePageIndex first; CreatePageItems then sets it to that same value.
            CreatePageItems(--activePageIndex);
        }

        public void NextPageButtonClicked()
        {
            audioManager.PlayEffectClip(0, settings.clickSfx);

            if (activePageIndex + 1 >= totalPages)
            {
                if (settings.debugOn)
                {
                    Debug.Log("Active Page index: " + activePageIndex + ", no next page");
                }
                return;
            }
            CreatePageItems(++activePageIndex);
        }

        public void OkButtonClicked()
        {
            audioManager.PlayEffectClip(0, settings.clickSfx);

            // The panel is closed before nextAction runs. This method does not pass selectedAvatar
            // anywhere.
            if (okButtonClosesPanel){ 
                ShowPanel(false);
            }
            if(nextAction != null)
            {
                nextAction.InvokeAction();
            }
        }

        public void CancelButtonClicked()
        {
            audioManager.PlayEffectClip(0, settings.clickSfx);
            ShowPanel(false);
        }

        public void ShowPanel(bool enable)
        {
            gameObject.SetActive(enable);
        }

        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public GameObject avatarItemPrefab;
            public int itemsPerPage;
            public string pageTextSeparator;
            public string clickSfx;
        }
    }
}
