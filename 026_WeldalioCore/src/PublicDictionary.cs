/*
 * Keeps time-zone offsets and daylight lists keyed by security and by market in one shared
 * instance. Its two lookups read the security-keyed collections under a private lock and return a
 * fixed default when a security is absent.
 */
namespace Weldalio.Core
{
    using System;
    using System.Data.SqlClient;
    using System.Collections.Generic;

    public class PublicDictionary
    {
        public Dictionary<Security, int> combinecode_to_time_zone = new Dictionary<Security, int>();
        public Dictionary<Market, int> market_to_time_zone = new Dictionary<Market, int>();
        public List<Market> market_to_daylight = new List<Market>();
        public List<Security> combinecode_to_daylight = new List<Security>();
        private object _sync = new object();

        /// <summary>
        /// Created once when the type is first used, so callers share the same collections.
        /// </summary>
        public static PublicDictionary instance = new PublicDictionary();
        List<Market> multiMarkets = new List<Market> { Markets.foreign_exchange, Markets.ZhengZhouFutures, Markets.ForeignFutures, Markets.PreciousMetal,
        Markets.DaLianFutures , Markets.ShangHaiFutures, Markets.ZhengZhouFutures, Markets.UsaIndex,Markets.IndexFuture};

        public PublicDictionary()
        {
           
        }

        public int get_time_zone(Security code)
        {
            // The key check and the read happen under the same lock.
            lock (_sync)
            {
                if (combinecode_to_time_zone.ContainsKey (code)) 
                {
                    return combinecode_to_time_zone[code];
                }
            }
            // A security with no entry gets -28800.
            return -28800;
        }
        public bool get_time_daylights(Security code)
        {
            lock (_sync)
            {
                // IndexOf scans the list in order, so cost grows with its length.
                if (combinecode_to_daylight.IndexOf (code) >= 0) 
                {
                    return true;
                }
            }
            return false;
        }


  
    }
}
