/*
 * Declares a single settable Ischanged flag for implementers to expose.
 */
namespace Weldalio.Sdk
{
    public interface IFiledBoardPosionChanged
    {
        bool Ischanged { get; set; }
    }
}
