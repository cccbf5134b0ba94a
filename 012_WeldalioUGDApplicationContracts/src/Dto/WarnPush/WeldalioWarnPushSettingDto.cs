/*
 * Dedicated push setting: a string status plus a list of WeldalioWarnPushType values.
 */
using System.Collections.Generic;

using Domain.Shared.Enum;

namespace Weldalio.UGD.Application.Contracts.Dto.WarnPush
{
    public class WeldalioWarnPushSettingDto
    {
        public string Status { get; set; }
        public IList<WeldalioWarnPushType> Type { get; set; }
    }
}
