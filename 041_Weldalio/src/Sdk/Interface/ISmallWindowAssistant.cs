using System.Windows;

namespace Weldalio.Sdk.Interface
{
    /// <summary>
    /// Hosts child elements inside a small window.
    /// </summary>
    public interface ISmallWindowAssistant
    {
        /// <summary>
        /// Adds the element to the small window.
        /// </summary>
        void AddChild(UIElement uIElement);
    }
}
