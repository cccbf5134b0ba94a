/*
 * Push setting for one additional client, with status and parameters kept as plain strings.
 */
namespace Weldalio.UGD.Application.Contracts.Dto.WarnPush
{
    public class OtherWarnPushSettingDto
    {
        public string PushClient { get; set; }
        public string PushStatus { get; set; }
        public string PushParams { get; set; }
    }
}
