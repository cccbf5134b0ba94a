/*
 * Input to GetPushRecords: a user and a time window, both bounds given as strings.
 */
namespace Weldalio.UGD.Application.Contracts.Dto.WarnPush
{
    public class WarnPushRecordGetDto
    {
        public string UserId { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
    }
}
