/*
 * Extension helpers over groups of DataResponseV2: one resets every response in a sequence, and
 * IsTimeOutResponse is true when any response is both bad and flagged as a timeout.
 */
using Weldalio.Core.Protocols;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Core
{
    public static class DataResponseV2Extension
    {
        public static void Reset(this IEnumerable<DataResponseV2> resps)
        {
            foreach (DataResponseV2 resp in resps)
            {
                resp.Reset();
            }
        }

        public static bool IsTimeOutResponse(this IEnumerable<DataResponseV2> resps)
        {
            return resps.FirstOrDefault(resp => { return resp.IsBad && resp.IsTimeOutResponse; }) != null;
        }
        /// <summary>
        /// ICollection overload, so collection-typed arguments bind here; same test, false for an
        /// empty collection.
        /// </summary>
        public static bool IsTimeOutResponse(this ICollection<DataResponseV2> resps)
        {
            return resps.FirstOrDefault(resp => { return resp.IsBad && resp.IsTimeOutResponse; }) != null;
        }
    }
}
