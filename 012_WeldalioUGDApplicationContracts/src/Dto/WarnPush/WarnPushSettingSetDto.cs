/*
 * Input to SetSetting, pairing a user with the whole settings object.
 */
namespace Weldalio.UGD.Application.Contracts.Dto.WarnPush
{
    public class WarnPushSettingSetDto
    {
        public string UserId { get; set; }
        public WarnPushSettingDto Setting { get; set; }
    }
}
