/*
 * Exposes a settable block ID and an IsMarket flag.
 */
namespace Weldalio.Common
{
    public interface IKycBlockSettable
    {
        bool IsMarket { get; set; }
        string BlockId { get; set; }
    }
}
