/*
 * Holds a single settable boolean, IsFinish, which defaults to false.
 */
namespace Weldalio.Sdk.ModuleModel
{
    public class FusionOnboardingStatus
    {
        public bool IsFinish { get; set; }
    }
}
