/*
 * Stops every push job in a sequence; a null sequence does nothing.
 */
using Weldalio.Core.Protocols;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Table
{
    public static class PushJobsExtension
    {
        public static void Stop(this IEnumerable<DataPushJob> push_jobs)
        {
            if (push_jobs != null)
            {
                // The sequence is copied to a list first, so it is enumerated once before any job
                // is stopped.
                push_jobs.ToList().ForEach(job => job.Stop());
            }
        }
    }
}
