/*
 * Zenject installer that binds UISelectorItem.Factory so that each Create call makes a new
 * instance of the prefab named in Settings and returns its UISelectorItem component. Zenject fills
 * Settings through Construct before InstallBindings runs, which is why the binding can read the
 * prefab. Settings also holds named item sets and a lookup for the one named in selectedSet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    public class UISelectorInstaller : MonoInstaller<UISelectorInstaller>
    {
        private Settings settings;

        [Inject]
        public void Construct(Settings settings)
        {
            this.settings = settings;
        }

        public override void InstallBindings()
        {
            InstallFactories();
        }

        private void InstallFactories()
        {
            // FromComponentInNewPrefab instantiates the prefab again on every Create and takes the
            // UISelectorItem found in that new copy.
            Container.BindFactory<UISelectorItem, UISelectorItem.Factory>().FromComponentInNewPrefab(settings.UISelectorItemPrefab);
        }

        [Serializable]
        public class Settings
        {
            public GameObject UISelectorItemPrefab;
            public string selectedSet;
            public List<ItemSet> itemSets = new List<ItemSet>();

            public ItemSet ReturnSelectedSet()
            {
                // Exact match on setDescription, with the first match winning; returns null when
                // selectedSet names no set.
                return itemSets.Where(itemSet => itemSet.setDescription == this.selectedSet).FirstOrDefault();
            }
        }

        [Serializable]
        public class ItemSet
        {
            public string setDescription;
            /// <summary>
            /// Initialized empty so a set created in the inspector never holds a null list.
            /// </summary>
            public List<string> itemDescriptions = new List<string>();
        }
    }

}
