/*
 * Extension helpers for groups of DataResponse: one resets each response, the others report
 * whether any response is both bad and a timeout.
 */
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Core
{
    public static class DataResponseExtension
    {
        static public void Reset(this IEnumerable<DataResponse> resps)
        {
            foreach (var h in resps)
            {
                h.Reset();
            }
        }

        static public bool IsTimeOutResponse(this IEnumerable<DataResponse> resps)
        {
            // Stops at the first match; an empty sequence gives false.
            return resps.FirstOrDefault(g => g.IsBad && g.IsTimeOutResponse) != null;
        }

        /// <summary>
        /// ICollection arguments bind to this more specific overload.
        /// </summary>
        static public bool IsTimeOutResponse(this ICollection<DataResponse> resps)
        {
            return resps.FirstOrDefault(g => g.IsBad && g.IsTimeOutResponse) != null;
        }
    }
}
