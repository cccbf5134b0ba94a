using Weldalio.Sdk.FuturePro;

namespace Weldalio.Interface
{
    /// <summary>
    /// A security grid that carries its business settings: the page that made it sets them
    /// (SecurityGridHelper), its components (the header menu, the add icon, the request and
    /// watch-list filter functions) read them.
    /// </summary>
    public interface IPaintGridBusinessConfig
    {
        PaintGridConfig CurrentSecurityGridConfig { get; set; }
    }

    /// <summary>
    /// A security grid's business settings: which watch list it shows, where it stands (a DIY
    /// page, the futures small window, the main-contract or multiple-grid page) and which menu
    /// items and behaviours it offers.
    /// </summary>
    public class PaintGridConfig
    {
        public WatchListType CurrentWatchListType { get; set; }

        public bool IsSupportColumnHeaderSetting { get; set; }

        public bool IsSupportAddArbitrageMenuItem { get; set; }

        public bool IsSupportAddSecurityMenuIten { get; set; }

        public bool IsSupportMarkSortMenuItem { get; set; }

        public bool IsSupportSecurityRepeatable { get; set; }

        public bool IsFromMainContractPage { get; set; }

        public bool IsFromDiyWidget { get; set; }

        public bool IsFromFuturesSmallWindow { get; set; }

        public bool IsSupportSmallWindowGridScroll { get; set; }

        public bool IsSupportModifyBlock { get; set; }

        public bool IsFromMultipleGridPage { get; set; }

        public bool ShouldRequestWhenInvisible { get; set; }
    }
}
