// Stand-in for Zenject (Extenject): placeholder factories bound with BindFactory<T, TFactory>().FromComponentInNewPrefab.
// Create() copies the prefab inactive, takes (or adds) TValue on the copy's root, injects every MonoBehaviour in
// the copy, then activates it so Awake/OnEnable run after injection.
using System;
using UnityEngine;

namespace Zenject
{
    public abstract class PlaceholderFactoryBase<TValue> : IPlaceholderFactory
    {
        internal DiContainer container;
        internal UnityEngine.Object prefab;

        public void Validate() { }

        protected TValue CreateInternal()
        {
            if (prefab == null)
                throw new ZenjectException("Factory for '" + typeof(TValue) + "': FromComponentInNewPrefab was given no prefab");
            GameObject source = prefab as GameObject;
            if (source == null)
                source = ((Component)prefab).gameObject;
            bool wasActive = source.activeSelf;
            if (wasActive)
                source.SetActive(false);
            GameObject copy;
            try { copy = UnityEngine.Object.Instantiate(source); }
            finally { if (wasActive) source.SetActive(true); }
            Component result = copy.GetComponent(typeof(TValue));
            if (result == null)
                result = copy.AddComponent(typeof(TValue));
            container.InjectGameObject(copy);
            copy.SetActive(true);
            return (TValue)(object)result;
        }
    }

    public class PlaceholderFactory<TValue> : PlaceholderFactoryBase<TValue>, IFactory<TValue>
    {
        public virtual TValue Create() { return CreateInternal(); }
    }

    [Obsolete("Zenject.Factory<T> is renamed PlaceholderFactory<T>")]
    public class Factory<TValue> : PlaceholderFactory<TValue> { }
}
