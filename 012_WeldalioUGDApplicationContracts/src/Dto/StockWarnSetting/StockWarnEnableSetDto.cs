/*
 * Input to EnableStockWarnAsync, with the same shape as the disable request.
 */
namespace Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting
{
    public class StockWarnEnableSetDto
    {
        public string UserId { get; set; }
        public string WarnId { get; set; }
    }
}
