/*
 * Wraps page classes from Weldalio.NanoApps.LegacyPages in the Product.B2B namespace under the
 * same names. The two parameterless pages add nothing to their bases. The nine keyed sub-pages
 * pass their key to the base constructor and then call SetLunGuTangCollassed.
 */
using Weldalio.LayoutManager;
using Weldalio.NanoApps.LegacyPages;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Interop;

namespace Product.B2B
{
    /// <summary>
    /// The base is fully qualified because inside Product.B2B the bare name would resolve to this
    /// class, making it inherit from itself; with no access modifier this class is internal.
    /// </summary>
    class QuotationPage : Weldalio.NanoApps.LegacyPages.QuotationPage
    {
        /// <summary>
        /// This empty body still runs the base class's parameterless constructor implicitly.
        /// </summary>
        public QuotationPage()     
        {            
        }
    }

    public class RankingIntegration : Weldalio.NanoApps.LegacyPages.RankingIntegration
    {
        public RankingIntegration()
        { 
        }
    }

    public class BlockSubPage : Weldalio.NanoApps.LegacyPages.BlockSubPage
    {
        /// <summary>
        /// The key goes to the base constructor first, so SetLunGuTangCollassed runs only after the
        /// base has been fully constructed.
        /// </summary>
        public BlockSubPage(string Key) : base(Key)
        {
            SetLunGuTangCollassed();
        }
    }

    public class YesterdayUpperPage : Weldalio.NanoApps.LegacyPages.YesterdayUpperPage
    {
        public YesterdayUpperPage(string Key) : base(Key)
        {
            SetLunGuTangCollassed();
        }
    }

    public class ExchangeSubPage : Weldalio.NanoApps.LegacyPages.ExchangeSubPage
    {
        public ExchangeSubPage(string Key) : base(Key)
        {
            SetLunGuTangCollassed();
        }
    }

    public class GoldFutureSubPage : Weldalio.NanoApps.LegacyPages.GoldFutureSubPage
    {
        public GoldFutureSubPage(string Key) : base(Key)
        {
            SetLunGuTangCollassed();
        }
    }

    public class IndexFutureSubPage : Weldalio.NanoApps.LegacyPages.IndexFutureSubPage
    {
        public IndexFutureSubPage(string Key) : base(Key)
        {
            SetLunGuTangCollassed();
        }

    }
    public class GlobalIndexSubPage : Weldalio.NanoApps.LegacyPages.GlobalIndexSubPage
    {
        public GlobalIndexSubPage(string Key) : base(Key)
        {
            SetLunGuTangCollassed();
        }
    }

    public class OtcFundSubPage : Weldalio.NanoApps.LegacyPages.OtcFundSubPage
    {
        public OtcFundSubPage(string Key) : base(Key)
        {
            SetLunGuTangCollassed();
        }
    }

    public class UKStockSubPage: Weldalio.NanoApps.LegacyPages.UKStockSubPage
    {
        public UKStockSubPage(string Key) : base(Key)
        {
            SetLunGuTangCollassed();
        }
    }
    /// <summary>
    /// Follows the same pattern as the other keyed sub-pages: base construction with the key, then
    /// SetLunGuTangCollassed.
    /// </summary>
    public class UsaStockSubPage : Weldalio.NanoApps.LegacyPages.UsaStockSubPage
    {
        public UsaStockSubPage(string Key) : base(Key)
        {
            SetLunGuTangCollassed();
        }
    }
}
