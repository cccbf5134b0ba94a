using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A view that shows a security beside the one it belongs to (a convertible bond's stock): the
    /// page sets ParentSecurity before Security, as the view requests both.
    /// </summary>
    public interface IParentSecuritySettable
    {
        Security ParentSecurity { get; set; }
    }
}
