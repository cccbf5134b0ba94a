/*
 * Awaitable is false only for completed or canceled tasks; faulted and pending tasks return true.
 */
using System.Threading.Tasks;

namespace Weldalio.Widgets
{
    public static class TaskExtensions
    {
        public static bool Awaitable(this Task task)
            => !((task.Status == TaskStatus.RanToCompletion)
                    || (task.Status == TaskStatus.Canceled));
    }
}
