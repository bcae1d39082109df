/*
 * Bounds the wait on a task. Each overload races the task against a cancellable delay, then either
 * passes on the task's outcome or throws TimeoutException with the given message.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace NORDATIX
{
    public static class TaskExtensions
    {
        public static async Task<TResult> RunAndTimeoutAfter<TResult>(this Task<TResult> task, TimeSpan timeout, string timeoutMsg = "The operation has timed out.")
        {
            using (var timeoutCancellationTokenSource = new CancellationTokenSource())
            {
                // WhenAny returns whichever task finished first and does not throw. A faulted or
                // cancelled task therefore also wins the race, and its exception surfaces when it
                // is awaited below.
                if (await Task.WhenAny(task, Task.Delay(timeout, timeoutCancellationTokenSource.Token)) == task)
                {
                    // Task completed within timeout.
                    timeoutCancellationTokenSource.Cancel();
                    return await task;
                }
                else
                {
                    // The timed-out task is neither cancelled nor awaited here, so it keeps
                    // running on its own.
                    throw new TimeoutException(timeoutMsg);
                }
            }
        }

        public static async System.Threading.Tasks.Task RunAndTimeoutAfter(this Task task, TimeSpan timeout, string timeoutMsg = "The operation has timed out.")
        {
            using (var timeoutCancellationTokenSource = new CancellationTokenSource())
            {
                // This is the same race as the generic overload, but the task is awaited only for
                // completion or an exception.
                if (await Task.WhenAny(task, Task.Delay(timeout, timeoutCancellationTokenSource.Token)) == task)
                {
                    // Task completed within timeout.
                    timeoutCancellationTokenSource.Cancel();
                    await task;
                }
                else
                {
                    throw new TimeoutException(timeoutMsg);
                }
            }
        }
    }


}
