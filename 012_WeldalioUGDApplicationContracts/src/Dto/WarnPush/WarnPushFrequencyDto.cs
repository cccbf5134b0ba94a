/*
 * Result of GetFrequencyAsync, holding the frequency as an int.
 */
namespace Weldalio.UGD.Application.Contracts.Dto.WarnPush
{
    public class WarnPushFrequencyDto
    {
        public int Frequency { get; set; }
    }
}
