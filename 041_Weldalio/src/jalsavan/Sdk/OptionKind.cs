using Weldalio.Core;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// One option variety as the option-kind list gives it (market_code, the underlying's link_code
    /// and link_name, the futures variety letters futures_code, is_futures "1" for a futures option),
    /// with the display state an exchange title list sets on its own copy (Market, MarketName,
    /// selection, item width and font size).
    /// </summary>
    public class OptionKind
    {
        public string display_name { get; set; }

        public string is_futures { get; set; }

        public string market_code { get; set; }

        public string futures_code { get; set; }

        public string link_code { get; set; }

        public string link_name { get; set; }

        public Market Market { get; set; }

        public string MarketName { get; set; }

        public bool IsSelected { get; set; }

        public double ItemWidth { get; set; }

        public double ItemFontSize { get; set; }
    }
}
