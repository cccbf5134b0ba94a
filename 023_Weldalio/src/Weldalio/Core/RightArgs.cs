/*
 * Options for rights adjustment: the status defaults to RightStatus.Exclude, and volume adjustment
 * is off.
 */
namespace Weldalio.Core
{
    public class RightArgs
    {
        public RightStatus Status { get; set; } = RightStatus.Exclude;

        public bool IsVolumeExclude { get; set; } = false;
    }
}
