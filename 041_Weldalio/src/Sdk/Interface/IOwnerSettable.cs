using System.Windows;

namespace Weldalio.Sdk.Interface
{
    /// <summary>
    /// Lets a control be given the element that owns it.
    /// </summary>
    public interface IOwnerSettable
    {
        /// <summary>
        /// Settable so the owner can be assigned after the control is built.
        /// </summary>
        FrameworkElement Owner { get; set; }
    }
}
