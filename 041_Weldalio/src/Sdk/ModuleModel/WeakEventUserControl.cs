using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A user control that takes part in the theme's weak events (colour, language, font size):
    /// it listens to them when it implements one of the handler interfaces and passes each event
    /// on to itself as an IWeekEventListenerNode and to the matching handler.
    /// </summary>
    public partial class WeakEventUserControl : UserControl, IWeakEventListener
    {
        public WeakEventUserControl()
        {
            ListenToThemeEvents();
        }

        partial void ListenToThemeEvents();

        /// <summary>
        /// The background follows the resource under this key (the subclasses call it bare).
        /// </summary>
        public void SetBackgroundKey(string background_key)
        {
            SetResourceReference(BackgroundProperty, background_key);
        }

        /// <summary>
        /// The control's single element (the subclasses set it under this name): its content.
        /// </summary>
        public UIElement Child
        {
            get => Content as UIElement;
            set => Content = value;
        }

        partial void DispatchThemeEvent(Type managerType, object sender, EventArgs e, ref bool handled);

        public virtual bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            var handled = this is IWeekEventListenerNode node && node.ForwardWeakEvent(managerType, sender, e);
            DispatchThemeEvent(managerType, sender, e, ref handled);
            return handled;
        }
    }
}
