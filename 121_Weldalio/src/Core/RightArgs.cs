/*
 * Carries a rights-adjustment status together with a volume-exclusion flag.
 */
namespace Weldalio.Core
{
    public class RightArgs
    {
        public RightStatus Status { get; set; }
        public bool IsVolumeExclude { get; set; }
    }
}
