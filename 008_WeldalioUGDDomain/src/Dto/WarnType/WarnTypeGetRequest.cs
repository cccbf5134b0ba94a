namespace Weldalio.UGD.Domain.Dto.WarnType
{
    /// <summary>
    /// Request for alert types and their conditions, filtered by market code.
    /// </summary>
    public class WarnTypeGetRequest : WarnRequestBase
    {
        public string MarketCode { get; set; }
    }
}
