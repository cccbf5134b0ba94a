/*
 * Sets this edition's watch-list, trading and display options by overriding IConfig values.
 * Initialize merges the extra function flags into SpecialConfigMap and then runs the base
 * initialization.
 */
namespace Product.B2B.NormeVik;

using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Sdk;

internal class SpecialConfig : IConfig {
    public override WatchListVersion WatchListVersion => global::Product.B2B.WatchListVersion.V2ServiceNumber;

    public override bool EnableOnlineWatchList => true;

    public override bool RecoverDeletedSecurity_OnlyLeftAddedSecurity_WhenConflict => false;

    /// <summary>
    /// 15 × 60 × 1000 = 900,000 milliseconds, a fifteen-minute sync interval.
    /// </summary>
    public override int WatchListRegularSyncMilliseconds => 15 * 60 * 1000;

    public override int NormalMaxStockCount => 2000;

    public override Security[] FavouriteDefaltSecurity => new[] {
        new Security("USHI1A0001"),
        new Security("USZI399001"),
        new Security("USHA601881"),
    };

    /// <summary>
    /// Rebuilt on each read; true.ToString() stores the string "True" as the flag value.
    /// </summary>
    private static Dictionary<Functions, string> OtherSpecialConfigMap => new() {
        { Functions.NormeVikZixun, true.ToString() },
    };

    public override Dictionary<string, string> ReplaceResourcereMap => new() {
        { "TitleTag.Financing", "TitleTag.Wealth" },
    };

    public override string QSID => "90";

    public override bool EnableTradePreLoad => true;

    public override bool EnableSafetyNofificationCenter => true;

    public override bool Enable_TradeIpdInfoNews => false;

    public override bool EnableReltimeHongkong => true;

    public override void Initialize() {
        // The extra entries are written before base.Initialize() runs, so they are already in the
        // map when it does.
        foreach (var item in OtherSpecialConfigMap) {
            this.SpecialConfigMap[item.Key] = item.Value;
        }

        base.Initialize();
    }

    /// <summary>
    /// Empty override: no bid-ask board setup happens here, and the base version is not called.
    /// </summary>
    public override void SetBidAskBoardConfig() { }
}
