using System;
using System.Threading.Tasks;

namespace WpfResources.Utils
{
    /// <summary>
    /// Turns an event into a task: the returned handler completes the task the first time it is
    /// raised while the condition holds.
    /// </summary>
    public static class EventWaiter
    {
        public static EventHandler WaitForEvent(out Task task, Func<bool> condition)
        {
            var completion = new TaskCompletionSource<bool>();
            task = completion.Task;
            return (sender, args) =>
            {
                if (condition())
                {
                    completion.TrySetResult(true);
                }
            };
        }
    }
}
