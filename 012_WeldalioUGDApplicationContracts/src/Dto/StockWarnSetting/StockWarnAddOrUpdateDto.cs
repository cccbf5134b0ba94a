/*
 * Request body for AddOrUpdate, wrapping one complete warning setting in Info.
 */
namespace Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting
{
    public class StockWarnAddOrUpdateDto
    {
        public StockWarnSettingDto Info { get; set; }
    }
}
