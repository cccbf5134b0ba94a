using System.Threading.Tasks;
using Weldalio.Core;

namespace Weldalio.Interface
{
    // The option kind-and-month linkage of a custom page's option boards (108 OptionDataBoardWidget), in the newer
    // chart linkage (ChartLinkageManager), as the board uses it.

    /// <summary>A widget whose option kind, month and security can be set from another board of its group.</summary>
    public interface IOptionKindMonthSettable
    {
        Task SetOptionKindMonth(string marketName, string optionKindName, string displayText, string extraText, Security selectedSecurity);
    }

    /// <summary>A widget that takes part in the option kind-and-month linkage, with its own place and choice.</summary>
    public interface IOptionKindMonthLinkage : IOptionKindMonthSettable
    {
        OptionKindMonthLinkageParam OptionLinkageParam { get; }
    }

    /// <summary>
    /// An option board's choice (market, kind, shown month text, extra text such as the main contract, the security) and
    /// its place: the DIY link group, the page (the container's window) and the container it sits in.
    /// </summary>
    public class OptionKindMonthLinkageParam
    {
        public string MarketName { get; set; }

        public string OptionKindName { get; set; }

        public string DisplayText { get; set; }

        public string ExtraText { get; set; }

        public Security SelectedSecurity { get; set; } = Security.BadSecurity;

        public string DiyGroupName { get; set; }

        public int DiyPageHashCode { get; set; }

        public int DiyContainerHashCode { get; set; }
    }
}
