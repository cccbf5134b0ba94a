/*
 * Declares a factory contract of read-only properties, one for each sub-page or grid widget type,
 * so a caller picks the page type by the property it reads rather than by passing a key. The
 * properties take no arguments and return concrete types, so an implementation must offer one of
 * each.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.NanoApps.LegacyPages
{
    public interface IQuotationSubPageAbstractFactory
    {
        NewChinaMarketStockSubPage CreateNewChinaMarketStockSubPage { get; }

        HongkongSubPageL2 CreateHongkongSubPageL2 { get; }

        HongkongSubPage CreateHongkongSubPage { get; }

        NewLevel2ChinaMarketStockSubPage CreateNewLevel2ChinaMarketStockSubPage { get; }

        Level2BondsSubPage CreateLevel2BondsSubPage { get; }

        Level2BondsTestSubPage CreateLevel2BondsTestSubPage { get; }

        BondsSubPage CreateBondsSubPage { get; }

        Level2FundSubPage CreateLevel2FundSubPage { get; }

        FundSubPage CreateFundSubPage { get; }

        Level2REITsSubPage CreateLevel2REITsSubPage { get; }
        REITsSubPage CreateREITsSubPage { get; }

        ChinaIndexSubPage CreateChinaIndexSubPage { get; }

        AwkwardnessVoteGridWidget CreateAwkwardnessVoteGridWidget { get; }

        NewAwkwardnessVoteGridWidget CreateNewAwkwardnessVoteGridWidget { get; }

        OtcFundSubPage CreateOtcFundSubPage { get; }

        /// <summary>
        /// Unlike the other members, this one returns the base QuotationSubPage type rather than a
        /// dedicated subclass.
        /// </summary>
        QuotationSubPage CreateHSGTSubPage { get; }
    }
}
