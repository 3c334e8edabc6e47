/*
 * Builds a dropdown from Unity UI and TextMeshPro. A list component owns a toggled overlay of item
 * components; each item is created from a prefab under itemParent and linked back to the list
 * through Init. An item's Selected call makes the list raise onItemSelected with that item's index
 * and toggle the overlay. The visible choice is changed separately, through the SelectItem
 * overloads, which find an item by description, index or reference and copy its text to the main
 * button.
 */
using System.Collections.Generic;
using System.Linq;
using Zenject;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Template.Helpers
{
    public class CustomDropdownItem : MonoBehaviour
    {
        public Button button;
        public TextMeshProUGUI textMesh;
        public Settings settings = new Settings();
        
        private CustomDropdownList dropdownList;
                
        /// <summary>
        /// Selected needs the list reference stored here. The item keeps the passed Settings object
        /// itself, so later edits to that object show up here.
        /// </summary>
        public void Init(CustomDropdownList dropdownList, CustomDropdownItem.Settings settings)
        {
            this.dropdownList = dropdownList;
            this.settings = settings;
            UpdateText(settings.text);
        }
        
        public void UpdateText(string txt)
        {
            if (textMesh != null && txt != null)
            {
                textMesh.text = txt;
            }
        }

        public void Selected()
        {
            dropdownList.ItemClicked(this);
        }
        
        [System.Serializable]
        public class Settings
        {
            public string description;
            public string text;
            public object[] data;

            public Settings()
            {

            }

            /// <summary>
            /// Description defaults to the display text, which is what SelectItem(string) matches
            /// on.
            /// </summary>
            public Settings(string text)
            {
                this.text = text;
                this.description = text;
            }
        }
    }
    
    [System.Serializable]
    public class SelectionChangedEvent : UnityEngine.Events.UnityEvent<int>
    {

    }

    public class CustomDropdownList : MonoBehaviour
    {
        public GameObject itemOverlay;
        public GameObject itemParent;
        public Button mainButton;
        public TextMeshProUGUI mainButtonTxt;
        [HideInInspector]
        public CustomDropdownItem selectedItem;
        public SelectionChangedEvent onItemSelected;
        public Settings settings = new Settings();

        List<CustomDropdownItem> items = new List<CustomDropdownItem>();

        [System.Serializable]
        public class Settings
        {
            public bool debugOn;
            public string description;
            public GameObject itemPrefab;
            public bool startClear;
            public bool startOpen;

            public Settings()
            {
                
            }
        }
        
        private void Awake()
        {
            // Fills items from the child lookup before the optional clear, so ClearItems works on
            // what that lookup returned.
            CheckReferences();

            if (settings.startClear)
            {
                ClearItems();
            }

            itemOverlay.gameObject.SetActive(settings.startOpen);
        }

        // Use this for initialization
        public void Init()
        {
        }

        public void ClearItems()
        {
            if (items != null && items.Any())
            {
                foreach (var item in items)
                {
                    if(item != null)
                        Destroy(item.gameObject);
                }

                items.Clear();
                Canvas.ForceUpdateCanvases();
            }
        }

        public void AddItems(List<CustomDropdownItem.Settings> itemSettings)
        {
            if (itemSettings != null && itemSettings.Any())
            {
                foreach (var settings in itemSettings)
                {
                    // The prefab needs a CustomDropdownItem component on its root, because the
                    // item is fetched with GetComponent and initialised straight away.
                    GameObject itemAdded = Instantiate(this.settings.itemPrefab, this.itemParent.transform);
                    itemAdded.transform.localScale = Vector3.one;
                    CustomDropdownItem item = itemAdded.GetComponent<CustomDropdownItem>();
                    item.Init(this, settings);
                    items.Add(item);
                    if (this.settings.debugOn)
                        Debug.Log(this.settings.description + " - Add item: " + settings.description);
                }
            }
        }

        public void ItemClicked(CustomDropdownItem item)
        {
            // The index follows the order of items, and an item not in the list yields -1. Neither
            // selectedItem nor the button text changes here.
            onItemSelected.Invoke(items.IndexOf(item));
            DropDownPressed();
        }

        public void SelectItem(string description)
        {
            if (items != null && items.Any())
            {
                // The first item with a matching description wins. With no match, selectedItem
                // becomes null and the button keeps its old text.
                selectedItem = items.FirstOrDefault(item => item.settings.description == description);

                if (selectedItem != null)
                {
                    UpdateMainButtonText(selectedItem.settings.text);
                }
            }
        }

        public void SelectItem(int itemIndex)
        {
            // Indexes outside 0 to Count-1 are ignored and leave the selection unchanged.
            if (items != null && items.Any() && itemIndex >= 0 && itemIndex< items.Count)
            {
                SelectItem(items[itemIndex]);
            }
        }

        public void SelectItem(CustomDropdownItem customDropdownItem)
        {
            if (customDropdownItem != null)
            {
                selectedItem = customDropdownItem;

                UpdateMainButtonText(selectedItem.settings.text);
            }
        }

        public void UpdateMainButtonText(string txt)
        {
            if (txt != null)
            {
                mainButtonTxt.text = txt;
                if (settings.debugOn)
                    Debug.Log(settings.description + " - Select: " + txt);
            }
        }

        public void DropDownPressed()
        {
            // Toggles based on activeInHierarchy, so an overlay whose parent is inactive counts as
            // closed and gets set active.
            itemOverlay.SetActive(!itemOverlay.activeInHierarchy);
        }

        private void CheckReferences()
        {
            this.items = Tools.ReturnChildListMonoBehaviour<CustomDropdownItem>(itemParent.transform);
        }
    }
}
