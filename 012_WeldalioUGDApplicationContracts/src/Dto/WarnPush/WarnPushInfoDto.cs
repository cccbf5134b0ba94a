/*
 * One triggered push for a warning, with its trigger time kept as a string.
 */
namespace Weldalio.UGD.Application.Contracts.Dto.WarnPush
{
    public class WarnPushInfoDto
    {
        public int WarnId { get; set; }
        public string TouchId { get; set; }
        public string TouchTime { get; set; }
        public string TouchText { get; set; }
    }
}
