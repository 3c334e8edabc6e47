/*
 * Spawns selector rows through the injected Zenject factory and places each one under a parent
 * transform, which defaults to this object's own transform when none is assigned. Each call makes
 * one row bound to the SettingItem passed in.
 */
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    public class UISelectorManager : MonoBehaviour
    {
        public Transform                parentSelector;

        private UISelectorInstaller.Settings uISelectorSettings;
        private UISelectorItem.Factory      uISelectorItemFactory;

        [Inject]
        public void Construct(UISelectorInstaller.Settings uISelectorSettings, UISelectorItem.Factory uISelectorItemFactory)
        {
            this.uISelectorSettings = uISelectorSettings;
            this.uISelectorItemFactory = uISelectorItemFactory;
        }

        void Awake()
        {
            CheckReferences();
        }

        /// <summary>
        /// Creates a UISelectorItem prefab instance and assigns it a setting item.
        /// </summary>
        /// <param name="settingItem"></param>
        public void CreateUISelectorItem(SettingItem settingItem)
        {
            UISelectorItem newSelector = uISelectorItemFactory.Create();
            // SetParent keeps world position by default, which can change the scale under a scaled
            // parent, so scale is reset to one afterwards.
            newSelector.transform.SetParent(parentSelector);
            newSelector.transform.localScale = Vector3.one;
            newSelector.BindSetting(settingItem);
        }

        void CheckReferences()
        {
            if (parentSelector == null) { parentSelector = transform; }
        }
    }
}
