/*
 * Sets this edition's configuration by overriding IConfig members with fixed results: the
 * watch-list version and sync interval, the stock limit, the default favourites and feature
 * switches. Initialize first copies a private map of extra function flags into the shared
 * SpecialConfigMap and then runs the base initialization.
 */
using System.Collections.Generic;
using Weldalio.Sdk.Trace;
using Weldalio.Core;
using Weldalio.Sdk;

namespace Product.B2B.LantaZo
{
    class SpecialConfig : IConfig
    {
        public override WatchListVersion WatchListVersion
        {
            get { return WatchListVersion.V2ServiceNumber; }
        }
        
        public override bool EnableOnlineWatchList => true;

        public override bool RecoverDeletedSecurity_OnlyLeftAddedSecurity_WhenConflict => false;


        public override int WatchListRegularSyncMilliseconds
        {
            get
            {
                // 900000 ms is 900000 / 60000 = 15 minutes between regular watch-list syncs.
                return 900000;
            }
        }

        public override int NormalMaxStockCount
        {
            get
            {
                return 2000;
            }
        }

        /// <summary>
        /// Builds a new array of three securities, given by code, on every read.
        /// </summary>
        public override Security[] FavouriteDefaltSecurity => new Security[]
        {
            new Security("USHI1A0001"),     
            new Security("USZI399001"),    
            new Security("USHA601881")
        };

        /// <summary>
        /// Values are strings, so the flag is stored as true.ToString(), which is "True".
        /// </summary>
        private static Dictionary<Functions, string> OtherSpecialConfigMap { get; }
            = new Dictionary<Functions, string> {
                { Functions.Cancel_SupportModifyGuiRefreshInterval, true.ToString() }
            };

        public override string QSID => "90";

        public override bool EnableTradePreLoad => true;

        public override bool EnableSafetyNofificationCenter => true;

        public override bool Enable_TradeIpdInfoNews => false;

        public override bool EnableReltimeHongkong => true;

        public override void Initialize()
        {
            foreach (var keyValuePair in OtherSpecialConfigMap)
            {
                // Indexer assignment adds the key or overwrites an existing value. A duplicate key
                // therefore never throws, and this map's value replaces any earlier one.
                SpecialConfigMap[keyValuePair.Key] = keyValuePair.Value;
            }

            // Runs after the copy, so the merged entries are already in SpecialConfigMap while the
            // base initializes.
            base.Initialize();
        }

        /// <summary>
        /// The empty override does not call the base implementation, so no bid-ask board
        /// configuration is applied by this method.
        /// </summary>
        public override void SetBidAskBoardConfig()
        {

        }
    }
}
