/*
 * Pairs a page name with a target security as one plain data object.
 */
namespace Weldalio.Sdk.Debug
{
    public class QuutationPageChangedEvent
    {
        public string PageName { get; set; }
        public Core.Security TargetSecurity { get; set; }
    }
}
