/*
 * Contract for managing a user's stock warnings: read them, save one, delete several, switch one
 * on or off, and fetch a condition's default value as a string. Each method takes a single request
 * DTO.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting;

namespace Weldalio.UGD.Application.Contracts.Service
{
    public interface IStockWarnSettingApplicationService
    {
        Task<IList<StockWarnDataDto>> Get(StockWarnDataGetDto dto);
        Task AddOrUpdate(StockWarnAddOrUpdateDto dto);
        Task DeleteBatch(StockWarnDeleteBatchDto dto);
        Task<string> GetDefaultValue(StockWarnDefaultValueGetDto dto);
        Task EnableStockWarnAsync(StockWarnEnableSetDto dto);
        Task DisableStockWarnAsync(StockWarnDisableSetDto dto);
    }
}
