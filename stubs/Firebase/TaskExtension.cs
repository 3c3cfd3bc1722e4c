// Stands in for Firebase's task extension (Firebase.Extensions.TaskExtension): the continuation runs on the main
// thread, in the host's next frame once the task has ended, and the returned task ends when the continuation has run.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        public static Task ContinueWithOnMainThread(this Task task, Action<Task> continuation)
        {
            var done = new TaskCompletionSource<bool>();
            task.ContinueWith(ended => Host.OnNextUpdate(() =>
            {
                try
                {
                    continuation(ended);
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }));
            return done.Task;
        }

        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            return ((Task)task).ContinueWithOnMainThread(ended => continuation(task));
        }
    }
}
