using System.ComponentModel;

namespace Weldalio.UGD.Domain.Dto.WarnType
{
    /// <summary>
    /// Request for alert types and their conditions, filtered by market code.
    /// </summary>
    public class WarnTypeGetRequest : WarnRequestBase
    {
        [Description("marketcode")]
        public string MarketCode { get; set; }
    }
}
