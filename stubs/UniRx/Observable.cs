// Stand-in for UniRx: Observable.FromCoroutine(observer => IEnumerator).Subscribe(), run as a coroutine on the
// MainThreadDispatcher. As with UniRx's default subscriber, OnNext is ignored and OnError rethrows (so the
// engine logs it); disposing the subscription stops the coroutine.
using System;
using System.Collections;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace UniRx
{
    public static class Observable
    {
        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine)
        {
            return new CoroutineObservable<T>(coroutine);
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source)
        {
            return source.Subscribe(new DefaultObserver<T>());
        }
    }

    class DefaultObserver<T> : IObserver<T>
    {
        public void OnNext(T value) { }
        public void OnCompleted() { }
        public void OnError(Exception error) { ExceptionDispatchInfo.Capture(error).Throw(); }
    }

    class CoroutineObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IEnumerator> coroutine;

        public CoroutineObservable(Func<IObserver<T>, IEnumerator> coroutine) { this.coroutine = coroutine; }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var subscription = new Subscription(observer);
            subscription.Start(coroutine(subscription));
            return subscription;
        }

        // Forwards to the subscriber until OnCompleted, OnError or Dispose.
        class Subscription : IObserver<T>, IDisposable
        {
            IObserver<T> observer;
            MainThreadDispatcher dispatcher;
            Coroutine running;

            public Subscription(IObserver<T> observer) { this.observer = observer; }

            public void Start(IEnumerator routine)
            {
                dispatcher = MainThreadDispatcher.Instance;
                running = ((MonoBehaviour)dispatcher).StartCoroutine(Run(routine));
            }

            IEnumerator Run(IEnumerator routine)
            {
                while (observer != null)
                {
                    bool more;
                    try { more = routine.MoveNext(); }
                    catch (Exception e) when (observer != null) { OnError(e); yield break; }
                    if (!more)
                        yield break;
                    yield return routine.Current;
                }
            }

            public void OnNext(T value) { observer?.OnNext(value); }

            public void OnCompleted()
            {
                var o = observer;
                observer = null;
                o?.OnCompleted();
            }

            public void OnError(Exception error)
            {
                var o = observer;
                observer = null;
                o?.OnError(error);
            }

            public void Dispose()
            {
                observer = null;
                if (running != null && dispatcher != null)
                    dispatcher.StopCoroutine(running);
                running = null;
            }
        }
    }
}
