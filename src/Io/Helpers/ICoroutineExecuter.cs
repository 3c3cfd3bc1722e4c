/*
 * Declares a contract for running actions on the update loop, optionally after a delay, and for
 * starting and removing coroutines.
 */
using System.Collections;
using UnityEngine;
using System;

namespace Io.Helpers
{
    public interface ICoroutineExecuter
    {
        void ExecuteOnUpdate(Action action);
        void ExecuteOnUpdate(Action action, float delay);
        Coroutine Execute(IEnumerator coroutine);
        void RemoveCoroutine(Coroutine coroutine);
    } 
}
