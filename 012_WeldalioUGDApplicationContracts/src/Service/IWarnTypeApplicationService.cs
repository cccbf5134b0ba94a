/*
 * Contract for looking up a market's warning categories with their conditions; unlike
 * IStockWarnSettingApplicationService and IWarnPushApplicationService, it extends
 * IApplicationService.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Weldalio.UGD.Application.Contracts.Dto.WarnType;
using Domain.Shared;

namespace Weldalio.UGD.Application.Contracts.Service
{
    public interface IWarnTypeApplicationService : IApplicationService
    {
        /// <summary>
        /// 获取预警类型详细信息列表
        /// </summary>
        /// <param name="dto">包含市场代码的请求DTO</param>
        /// <returns>预警类型详细信息的DTO列表</returns>
        Task<IEnumerable<WarnTypeDto>> GetAll(WarnTypeGetAllDto dto);
    }
}
