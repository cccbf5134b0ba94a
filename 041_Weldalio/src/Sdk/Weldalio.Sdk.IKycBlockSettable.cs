/*
 * Holds a block id string and a flag for whether that id is a market.
 */
namespace Weldalio.Sdk
{
    public interface IKycBlockSettable
    {
        bool IsMarket { get; set; }
        string BlockId { get; set; }
    }
}
