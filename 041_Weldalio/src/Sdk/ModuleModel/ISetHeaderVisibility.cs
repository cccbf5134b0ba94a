using System.Windows;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A widget whose header (title bar) a host page can hide, as the super trader page does.
    /// </summary>
    public interface ISetHeaderVisibility
    {
        Visibility HeaderVisibility { get; set; }
    }
}
