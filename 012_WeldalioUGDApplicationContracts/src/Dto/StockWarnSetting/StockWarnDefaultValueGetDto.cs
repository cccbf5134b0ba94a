/*
 * Input to GetDefaultValue, naming a condition by a string CondId plus market and code.
 */
namespace Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting
{
    public class StockWarnDefaultValueGetDto
    {
        public string CondId { get; set; }
        public string MarketCode { get; set; }
        public string Code { get; set; }
    }
}
