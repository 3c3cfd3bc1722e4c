// Stands in for Unity's coroutine scheduler and its yield instructions (WaitForSeconds, WaitUntil, AsyncOperation, ...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float until;

        public WaitForSecondsRealtime(float time)
        {
            until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < until; }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return predicate(); }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal float progressValue;
        internal bool done;

        public bool isDone
        {
            get { return done; }
        }

        public float progress
        {
            get { return progressValue; }
        }

        public int priority { get; set; }

        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            progressValue = 1f;
            done = true;
            completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingFor;
        private int readyFrame;
        private float readyTime;

        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly string MethodName;

        internal bool Done { get; private set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner;
            Routine = routine;
            MethodName = methodName;
            stack.Push(routine);
        }

        internal bool WaitsForEndOfFrame
        {
            get { return waitingFor is WaitForEndOfFrame; }
        }

        internal bool WaitsForFixedUpdate
        {
            get { return waitingFor is WaitForFixedUpdate; }
        }

        internal void Stop()
        {
            Done = true;
            Owner.coroutines.Remove(this);
        }

        /// <summary>True when the thing the coroutine yielded no longer holds it back.</summary>
        internal bool IsReady(string phase)
        {
            if (Done)
            {
                return false;
            }

            switch (waitingFor)
            {
                case WaitForEndOfFrame _:
                    return phase == "EndOfFrame";
                case WaitForFixedUpdate _:
                    return phase == "FixedUpdate";
            }

            if (phase != "Update" || Time.frameCount < readyFrame)
            {
                return false;
            }

            switch (waitingFor)
            {
                case null:
                    return true;
                case WaitForSeconds _:
                    return Time.time >= readyTime;
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                case AsyncOperation operation:
                    return operation.isDone;
                case Coroutine other:
                    return other.Done;
                default:
                    return true;
            }
        }

        /// <summary>Runs the routine up to its next yield.</summary>
        internal void Step()
        {
            while (!Done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }

                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Stop();
                        return;
                    }

                    // The enclosing routine goes on in the same frame, as in Unity.
                    continue;
                }

                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }

                waitingFor = current;
                readyFrame = Time.frameCount + 1;
                if (current is WaitForSeconds wait)
                {
                    readyTime = Time.time + wait.seconds;
                }
                else if (current is CustomYieldInstruction custom && !custom.keepWaiting)
                {
                    waitingFor = null;
                }

                return;
            }
        }
    }

    internal static class Coroutines
    {
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }

            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }

            var coroutine = new Coroutine(owner, routine, methodName);
            owner.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        internal static void Resume(IEnumerable<MonoBehaviour> behaviours, string phase)
        {
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.destroyed || behaviour.coroutines.Count == 0)
                {
                    continue;
                }

                foreach (Coroutine coroutine in behaviour.coroutines.ToArray())
                {
                    if (coroutine.IsReady(phase))
                    {
                        coroutine.Step();
                    }
                }
            }
        }
    }
}
