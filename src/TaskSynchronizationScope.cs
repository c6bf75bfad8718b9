/*
 * Runs asynchronous work one piece at a time: each delegate passed to RunAsync starts only after
 * the work from the previous call has finished, in call order. _currentTask holds the tail of that
 * chain under _lock, and each new call appends to it and becomes the new tail.
 */
using System;
using System.Threading.Tasks;

namespace DRARERIA
{
    public class TaskSynchronizationScope
    {
        readonly object _lock = new object();
        Task _currentTask;

        /* Method RunAsync introduced to make calling a void return task more readable */
        public Task RunAsync(Func<Task> task)
        {
            return RunAsync(async () =>
            {
                await task();
                return default(object);
            });
        }

        public Task<T> RunAsync<T>(Func<Task<T>> task)
        {
            lock (_lock)
            {
                if (_currentTask == null)
                {
                    var t = task();
                    _currentTask = t;
                    return t;
                }
                else
                {
                    // For calls A, B and C made while A runs, B's delegate starts when A ends and
                    // C's starts when B's proxy ends. This holds whatever the earlier outcome,
                    // because the ContinueWith has no status filter.
                    var taskSource = new TaskCompletionSource<T>();

                    _currentTask.ContinueWith(t =>
                    {
                        Task<T> nt;
                        try
                        {
                            nt = task();
                        }
                        catch (Exception ex)
                        {
                            // A synchronous throw from the delegate faults the returned task
                            // instead of escaping the continuation.
                            taskSource.SetException(ex);
                            return;
                        }

                        nt.ContinueWith(nt2 =>
                        {
                            if (nt2.Status == TaskStatus.RanToCompletion)
                                taskSource.SetResult(nt2.Result);
                            else if (nt2.IsFaulted)
                                taskSource.SetException(nt2.Exception);
                            else
                                taskSource.SetCanceled();

                            lock (_lock)
                            {
                                if (_currentTask.Status == TaskStatus.RanToCompletion)
                                    _currentTask = null;
                            }

                        });
                    });

                    _currentTask = taskSource.Task;

                    return taskSource.Task;
                }
            }
        }
    }
}
