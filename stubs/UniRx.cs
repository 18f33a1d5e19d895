// Stand-in for the UniRx plug-in: its subjects, reactive property and operators, handing the work
// on to System.Reactive by composition. EveryUpdate yields once a frame from the engine loop, and
// AddTo ends a subscription when its object is destroyed.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default = new Unit();
        public override string ToString() => "()";
    }

    public class Subject<T> : IObservable<T>, IObserver<T>
    {
        readonly System.Reactive.Subjects.Subject<T> inner = new System.Reactive.Subjects.Subject<T>();
        public void OnNext(T value) => inner.OnNext(value);
        public void OnError(Exception error) => inner.OnError(error);
        public void OnCompleted() => inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
    }

    /// <summary>Gives its current value on subscribe, then only changes.</summary>
    public class ReactiveProperty<T> : IObservable<T>
    {
        readonly BehaviorSubject<T> inner;
        public ReactiveProperty() : this(default(T)) { }
        public ReactiveProperty(T initialValue) { inner = new BehaviorSubject<T>(initialValue); }

        public T Value {
            get => inner.Value;
            set { if (!EqualityComparer<T>.Default.Equals(inner.Value, value)) { inner.OnNext(value); } }
        }

        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
        public override string ToString() => Value?.ToString() ?? "null";
    }

    public static class Observable
    {
        static readonly System.Reactive.Subjects.Subject<long> frames = new System.Reactive.Subjects.Subject<long>();
        static long frameCount;

        internal static void Tick() => frames.OnNext(frameCount++);

        public static IObservable<long> EveryUpdate() => frames;
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);
        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => Rx.DistinctUntilChanged(source);
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => System.ObservableExtensions.Subscribe(source, onNext);

        /// <summary>
        /// A null object throws here, and an object already destroyed never disposes the
        /// subscription, while UniRx disposes it at once in both cases.
        /// </summary>
        public static IDisposable AddTo(this IDisposable disposable, GameObject gameObject)
        {
            gameObject.disposeOnDestroy.Add(disposable);
            return disposable;
        }

        public static IDisposable AddTo(this IDisposable disposable, Component component) => disposable.AddTo(component.gameObject);
    }
}
