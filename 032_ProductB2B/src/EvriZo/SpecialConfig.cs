/*
 * Overrides IConfig with this edition's settings for the watch list, trading, display and
 * resources. Initialize first merges extra string-valued entries into SpecialConfigMap and only
 * then runs the base initialization.
 */
namespace Product.B2B.EvriZo
{
    using System.Collections.Generic;

    using Weldalio.Core;
    using Weldalio.Sdk;

    internal class SpecialConfig : IConfig
    {
        public override WatchListVersion WatchListVersion => WatchListVersion.V2ServiceNumber;

        public override bool EnableOnlineWatchList => true;

        public override bool RecoverDeletedSecurity_OnlyLeftAddedSecurity_WhenConflict => false;
        /// <summary>
        /// 15 * 60 * 1000 = 900000 milliseconds, which is a 15-minute sync interval.
        /// </summary>
        public override int WatchListRegularSyncMilliseconds => 15 * 60 * 1000;

        public override int NormalMaxStockCount => 2000;

        /// <summary>
        /// A new array of three securities is built on every read.
        /// </summary>
        public override Security[] FavouriteDefaltSecurity => new[]
                                                              {
                                                                  new Security("USHI1A0001"),
                                                                  new Security("USZI399001"),
                                                                  new Security("USHA601881"),
                                                              }; // 初始化自选

        /// <summary>
        /// Rebuilt on every access, and Initialize reads it once per call. bool.TrueString stores
        /// the flag as the text "True" because the map holds strings.
        /// </summary>
        private static Dictionary<Functions, string> OtherSpecialConfigMap => new Dictionary<Functions, string>
        {
            [Functions.OnlyIwencaiGarage] = bool.TrueString
        }; // 单独处理一些需要使用bool值的特殊配置

        public override Dictionary<string, string> ReplaceResourcereMap => new Dictionary<string, string>
        #region 替换资源
        {
            ["TitleTag.Financing"] = "TitleTag.Wealth", //财富头图
        };
        #endregion

        public override string QSID => "90";

        public override bool EnableTradePreLoad => true;

        public override bool EnableSafetyNofificationCenter => true;

        public override bool Enable_TradeIpdInfoNews => false;


        public override bool EnableReltimeHongkong => true;

        public override void Initialize()
        {
            foreach (var specialConfig in OtherSpecialConfigMap)
            {
                SpecialConfigMap[specialConfig.Key] = specialConfig.Value;
            }

            // Called last, so the merged entries are already in SpecialConfigMap when
            // base.Initialize runs.
            base.Initialize();
        }

        /// <summary>
        /// Empty override: the base implementation is not called, so no bid/ask board settings are
        /// applied here.
        /// </summary>
        public override void SetBidAskBoardConfig()
        {
        }
    }
}
