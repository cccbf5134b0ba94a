/*
 * Query passed to Get: user ID, market code and code, all as strings.
 */
namespace Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting
{
    public class StockWarnDataGetDto
    {
        public string UserId { get; set; }
        public string MarketCode { get; set; }
        public string Code { get; set; }
    }
}
