/*
 * Push settings: one dedicated settings object plus per-client entries, shared by GetSetting,
 * SetSetting and StockWarnSettingDto.
 */
using System.Collections.Generic;

using Domain.Shared.Enum;

namespace Weldalio.UGD.Application.Contracts.Dto.WarnPush
{
    public class WarnPushSettingDto
    {
        public WeldalioWarnPushSettingDto Weldalio { get; set; }
        public IList<OtherWarnPushSettingDto> Others { get; set; }
    }
}
