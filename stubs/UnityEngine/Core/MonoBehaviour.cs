// Stands in for Unity's MonoBehaviour: the script base, with coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized]
        internal bool awoken;

        [NonSerialized]
        internal bool enableCalled;

        [NonSerialized]
        internal bool started;

        [NonSerialized]
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        [NonSerialized]
        internal readonly List<Invocation> invocations = new List<Invocation>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var method = Messages.Find(GetType(), methodName);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }

            object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
            return Coroutines.Start(this, (IEnumerator)method.Invoke(this, args), methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutine.Routine == routine)
                {
                    coroutine.Stop();
                }
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutine.MethodName == methodName)
                {
                    coroutine.Stop();
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                coroutine.Stop();
            }
        }

        public void Invoke(string methodName, float time)
        {
            invocations.Add(new Invocation(methodName, Time.time + time));
        }

        public void CancelInvoke()
        {
            invocations.Clear();
        }

        internal void RunDueInvocations()
        {
            foreach (Invocation invocation in invocations.ToList())
            {
                if (destroyed || !invocations.Contains(invocation) || invocation.Time > Time.time)
                {
                    continue;
                }

                invocations.Remove(invocation);
                Messages.Call(this, invocation.MethodName);
            }
        }

        internal sealed class Invocation
        {
            public readonly string MethodName;
            public readonly float Time;

            public Invocation(string methodName, float time)
            {
                MethodName = methodName;
                Time = time;
            }
        }
    }
}
