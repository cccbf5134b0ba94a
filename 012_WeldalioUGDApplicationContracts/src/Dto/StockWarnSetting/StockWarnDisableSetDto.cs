/*
 * Input to DisableStockWarnAsync, naming one warning of one user by string IDs.
 */
namespace Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting
{
    public class StockWarnDisableSetDto
    {
        public string UserId { get; set; }
        public string WarnId { get; set; }
    }
}
