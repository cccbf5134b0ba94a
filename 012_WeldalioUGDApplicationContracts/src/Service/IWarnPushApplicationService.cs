/*
 * Contract for a user's push preferences: read and write the settings object, read and write the
 * int frequency, and list push records in a time window. Each call takes a single request DTO.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Weldalio.UGD.Application.Contracts.Dto.WarnPush;

namespace Weldalio.UGD.Application.Contracts.Service
{
    public interface IWarnPushApplicationService
    {
        Task<WarnPushSettingDto> GetSetting(WarnPushSettingGetDto dto);
        Task SetSetting(WarnPushSettingSetDto dto);
        Task<IList<WarnPushRecordDataDto>> GetPushRecords(WarnPushRecordGetDto dto);
        Task<WarnPushFrequencyDto> GetFrequencyAsync(WarnPushFrequencyGetDto dto);
        Task SetFrequencyAsync(WarnPushFrequencySetDto dto);
    }
}
