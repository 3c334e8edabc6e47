// Stand-in for UniRx: MainThreadDispatcher, a hidden GameObject (made on first use, made again if it was
// destroyed) whose MonoBehaviour runs coroutines for code that has none of its own.
using System.Collections;
using UnityEngine;

namespace UniRx
{
    public sealed class MainThreadDispatcher : MonoBehaviour
    {
        static MainThreadDispatcher instance;

        internal static MainThreadDispatcher Instance
        {
            get
            {
                if (instance == null)
                    instance = (MainThreadDispatcher)new GameObject("MainThreadDispatcher").AddComponent(typeof(MainThreadDispatcher));
                return instance;
            }
        }

        public static new Coroutine StartCoroutine(IEnumerator routine)
        {
            return ((MonoBehaviour)Instance).StartCoroutine(routine);
        }
    }
}
