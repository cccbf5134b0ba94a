/*
 * Exposes a settable flag recording whether a position has changed.
 */
namespace Weldalio.Sdk
{
    public interface IFiledBoardPosionChanged
    {
        bool ischanged { get; set; }
    }
}
