/*
 * Input to GetFrequencyAsync; the user ID is the only key.
 */
namespace Weldalio.UGD.Application.Contracts.Dto.WarnPush
{
    public class WarnPushFrequencyGetDto
    {
        public string UserId { get; set; }
    }
}
