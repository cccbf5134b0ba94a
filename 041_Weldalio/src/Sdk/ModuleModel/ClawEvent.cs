/*
 * Carries five independent boolean flags, and nothing here keeps them mutually exclusive.
 */
namespace Weldalio.Sdk.ModuleModel
{
    public class ClawEvent
    {
        public bool JumpPage { get; set; }
        public bool FullScreen { get; set; }
        public bool Hide { get; set; }
        public bool NormalState { get; set; }

        public bool Collapsed { get; set; }
    }
}
