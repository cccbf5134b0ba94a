/*
 * Lookup tables of time-zone offsets and daylight flags for securities and markets, shared through
 * the static instance. The two getters read only the per-security tables under a lock, falling
 * back to -28800 for the offset and false for daylight; no method here fills the tables.
 */
#region

using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

#endregion

namespace Weldalio.Core
{
    public class PublicDictionary
    {
        List<Market> multiMarkets = new List<Market>() { Markets.foreign_exchange, Markets.ZhengZhouFutures, Markets.ForeignFutures, Markets.PreciousMetal, Markets.ForeignFutures, Markets.DaLianFutures, Markets.ShangHaiFutures, Markets.ZhengZhouFutures, Markets.UsaIndex, Markets.IndexFuture, Markets.UCTF, Markets.UNXF, Markets.UCXF, Markets.UMEF };

        public Dictionary<Security, int> combinecode_to_time_zone = new Dictionary<Security, int>();

        public Dictionary<Market, int> market_to_time_zone = new Dictionary<Market, int>();

        public Dictionary<Security, string> combinecode_to_time_zone_string = new Dictionary<Security, string>();

        // if not exist , then tips false
        public List<Market> market_to_daylight = new List<Market>();

        public List<Security> combinecode_to_daylight = new List<Security>();

        private object _sync = new object();

        /// <returns></returns>
        public int get_time_zone(Security code)
        {
            lock (_sync)
            {
                // The check and the read share one lock acquisition, so code that also locks _sync
                // cannot change the entry between them.
                if (combinecode_to_time_zone.ContainsKey(code))
                    return combinecode_to_time_zone[code];
            }
            return -28800;
        }

        /// <returns></returns>
        public bool get_time_daylights(Security code)
        {
            lock (_sync)
            {
                // Linear search; true only when the security was added to combinecode_to_daylight.
                if (combinecode_to_daylight.IndexOf(code) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The constructor is public, so other instances with their own tables can still be made.
        /// </summary>
        public static PublicDictionary instance = new PublicDictionary();
    }
}
