/*
 * Binds one SettingItem to a slider and label so the player picks an entry by its index.
 * BindSetting sizes the slider to the item count and places the handle at the current selection.
 * The slider's value-changed event, wired to UpdateSettingValue, writes the new index back onto
 * that same SettingItem object, so anything reading the object sees the choice directly.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Zenject;

namespace Template.Helpers
{
    public class UISelectorItem : MonoBehaviour
    {
        public TextMeshProUGUI          textMesh;
        public Slider                   slider;

        public SettingItem              settingItem;

        void Awake()
        {
            CheckReferences();
        }

        public void BindSetting(SettingItem settingItem)
        {
            this.settingItem = settingItem;
            UpdateText(settingItem.text);
            // maxValue is set before value because a Slider clamps its value to the current range;
            // three items give a range of 0 to 2.
            UpdateSliderMaxValue(settingItem.ItemCount() - 1);
            UpdateSliderHandleValue(settingItem.selectedItemIndex);
        }

        /// <summary>
        /// Handles the name label
        /// </summary>
        /// <param name="txt"></param>
        public void UpdateText(string txt)
        {
            Tools.UpdateText(textMesh, txt);
        }

        /// <summary>
        /// Determines the amount of discrete options for a particular setting. 
        /// The handle can move left and right based on this value.
        /// </summary>
        private void UpdateSliderMaxValue(int max)
        {
            slider.maxValue = max;
        }

        /// <summary>
        /// Moves the slider handle to the designated value.
        /// </summary>
        /// <param name="value"></param>
        private void UpdateSliderHandleValue(int value) 
        {
            slider.value = value;
        }

        /// <summary>
        /// Used as an on 'value changed' event listener. Updates user selected setting item index.
        /// </summary>
        /// <param name="slider"></param>
        public void UpdateSettingValue(Slider slider)
        {
            Debug.Log(textMesh.text + " set to index:" + slider.value);
            if (settingItem != null)
            {
                // The cast truncates toward zero, so a value of 1.7 stores index 1.
                settingItem.selectedItemIndex = (int)slider.value;
            }
        }

        /// <summary>
        /// Missing inspector references fall back to the first matching component on this object or
        /// its children.
        /// </summary>
        void CheckReferences()
        {
            if (textMesh == null)
            {
                textMesh = GetComponentInChildren<TextMeshProUGUI>();
            }

            if (slider == null)
            {
                slider = GetComponentInChildren<Slider>();
            }
        }


        /// <summary>
        /// Lets Zenject create instances through its container, as UISelectorManager does.
        /// </summary>
        public class Factory : Factory<UISelectorItem>
        { }
    }
}
