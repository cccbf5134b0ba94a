/*
 * Input to SetFrequencyAsync, pairing a user with the new int frequency.
 */
namespace Weldalio.UGD.Application.Contracts.Dto.WarnPush
{
    public class WarnPushFrequencySetDto
    {
        public string UserId { get; set; }
        public int Frequency { get; set; }
    }
}
