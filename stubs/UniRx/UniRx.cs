// Stand-in for UniRx (Reactive Extensions for Unity): the observable that uFrame's OnEvent<T>() returns, with Where and Subscribe.
using System;

namespace UniRx
{
    // Concrete type with instance Where/Subscribe, so `OnEvent<T>().Subscribe(...)` binds even in files without `using UniRx`.
    public sealed class ObservableStream<T> : IObservable<T>
    {
        readonly Func<Action<T>, IDisposable> subscribe;

        public ObservableStream(Func<Action<T>, IDisposable> subscribe) { this.subscribe = subscribe; }

        public IDisposable Subscribe(Action<T> onNext)
        {
            if (onNext == null) throw new ArgumentNullException(nameof(onNext));
            return subscribe(onNext);
        }

        /// <summary>
        /// Only OnNext reaches the observer, because the underlying subscribe takes a single
        /// Action. OnError and OnCompleted, which UniRx would deliver, are never called.
        /// </summary>
        public IDisposable Subscribe(IObserver<T> observer) { return subscribe(observer.OnNext); }

        public ObservableStream<T> Where(Func<T, bool> predicate)
        {
            return new ObservableStream<T>(onNext => subscribe(x => { if (predicate(x)) onNext(x); }));
        }
    }

    public static class Observable
    {
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return new ObservableStream<T>(onNext => source.Subscribe(new ActionObserver<T>(x => { if (predicate(x)) onNext(x); })));
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new ActionObserver<T>(onNext));
        }

        sealed class ActionObserver<T> : IObserver<T>
        {
            readonly Action<T> onNext;
            public ActionObserver(Action<T> onNext) { this.onNext = onNext; }
            public void OnNext(T value) { onNext(value); }
            public void OnError(Exception error) { throw error; }
            public void OnCompleted() { }
        }
    }
}
