// Stand-in for the engine's Awaitable and Awaitable<T>: async return types whose continuations the engine loop
// runs (NextFrameAsync resumes on the next frame, WaitForSecondsAsync once game time has passed).
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    [AsyncMethodBuilder(typeof(Awaitable.AwaitableAsyncMethodBuilder))]
    public class Awaitable
    {
        /// <summary>
        /// Continuations are chained with +=, so one Awaitable here can be awaited more than once,
        /// unlike Unity, which pools its instances and allows only a single await of each.
        /// </summary>
        Action continuation;
        internal Exception exception;
        public bool IsCompleted { get; private set; }

        internal void Do_Complete(Exception e = null)
        {
            if (IsCompleted) return;
            exception = e;
            IsCompleted = true;
            if (e != null && continuation == null && !(e is OperationCanceledException)) Debug.LogException(e);
            Action c = continuation; continuation = null;
            c?.Invoke();
        }

        internal void on_completed(Action c)
        {
            if (IsCompleted) c(); else continuation += c;
        }

        internal void throw_if_failed()
        {
            if (exception != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();
        }

        public Awaiter GetAwaiter() => new Awaiter(this);

        public static Awaitable NextFrameAsync(CancellationToken cancellationToken = default)
        {
            Awaitable a = new Awaitable();
            EngineLoop.Do_OnNextFrame(() => a.Do_Complete(cancellationToken.IsCancellationRequested ? new OperationCanceledException(cancellationToken) : null));
            return a;
        }

        public static Awaitable WaitForSecondsAsync(float seconds, CancellationToken cancellationToken = default)
        {
            Awaitable a = new Awaitable();
            EngineLoop.Do_AtTime(Time.time + seconds, () => a.Do_Complete(cancellationToken.IsCancellationRequested ? new OperationCanceledException(cancellationToken) : null));
            return a;
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Awaitable awaitable;
            internal Awaiter(Awaitable awaitable) { this.awaitable = awaitable; }
            public bool IsCompleted => awaitable.IsCompleted;
            public void GetResult() => awaitable.throw_if_failed();
            public void OnCompleted(Action continuation) => awaitable.on_completed(continuation);
            public void UnsafeOnCompleted(Action continuation) => awaitable.on_completed(continuation);
        }

        public struct AwaitableAsyncMethodBuilder
        {
            Awaitable task;
            public static AwaitableAsyncMethodBuilder Create() => new AwaitableAsyncMethodBuilder { task = new Awaitable() };
            public Awaitable Task => task;
            public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
            {
                EngineLoop.ensure_context();
                stateMachine.MoveNext();
            }
            public void SetStateMachine(IAsyncStateMachine stateMachine) { }
            public void SetResult() => task.Do_Complete();
            public void SetException(Exception exception) => task.Do_Complete(exception);
            public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
                where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
            {
                IAsyncStateMachine machine = stateMachine;
                awaiter.OnCompleted(machine.MoveNext);
            }
            public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
                where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
            {
                IAsyncStateMachine machine = stateMachine;
                awaiter.UnsafeOnCompleted(machine.MoveNext);
            }
        }
    }

    [AsyncMethodBuilder(typeof(AwaitableAsyncMethodBuilder<>))]
    public class Awaitable<T> : Awaitable
    {
        internal T result;

        public new Awaiter GetAwaiter() => new Awaiter(this);

        public new readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Awaitable<T> awaitable;
            internal Awaiter(Awaitable<T> awaitable) { this.awaitable = awaitable; }
            public bool IsCompleted => awaitable.IsCompleted;
            public T GetResult() { awaitable.throw_if_failed(); return awaitable.result; }
            public void OnCompleted(Action continuation) => awaitable.on_completed(continuation);
            public void UnsafeOnCompleted(Action continuation) => awaitable.on_completed(continuation);
        }

    }

    /// <summary> The builder of async Awaitable&lt;T&gt; methods (a generic builder may not be nested in a generic type). </summary>
    public struct AwaitableAsyncMethodBuilder<T>
    {
            Awaitable<T> task;
            public static AwaitableAsyncMethodBuilder<T> Create() => new AwaitableAsyncMethodBuilder<T> { task = new Awaitable<T>() };
            public Awaitable<T> Task => task;
            public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
            {
                EngineLoop.ensure_context();
                stateMachine.MoveNext();
            }
            public void SetStateMachine(IAsyncStateMachine stateMachine) { }
            public void SetResult(T value) { task.result = value; task.Do_Complete(); }
            public void SetException(Exception exception) => task.Do_Complete(exception);
            public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
                where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
            {
                IAsyncStateMachine machine = stateMachine;
                awaiter.OnCompleted(machine.MoveNext);
            }
            public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
                where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
            {
                IAsyncStateMachine machine = stateMachine;
                awaiter.UnsafeOnCompleted(machine.MoveNext);
            }
        }
}
