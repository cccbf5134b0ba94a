/*
 * Input to GetSetting; the user ID is the only lookup key.
 */
namespace Weldalio.UGD.Application.Contracts.Dto.WarnPush
{
    public class WarnPushSettingGetDto
    {
        public string UserId { get; set; }
    }
}
