using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk.Util;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A page or the default layout of a widget: the element that holds a group of widgets, links
    /// them for security casting and starts and stops their data feeds together.
    /// </summary>
    public partial class WidgetLayout : Border
    {
        /// <summary>
        /// What the layout shows: an element becomes its child, any other value is shown through a
        /// content presenter.
        /// </summary>
        public object Content
        {
            get => Child is ContentPresenter presenter && presenter.Tag == ContentPresenterTag ? presenter.Content : Child;
            set => Child = value as UIElement ?? (value == null ? null : new ContentPresenter { Content = value, Tag = ContentPresenterTag });
        }

        private static readonly object ContentPresenterTag = new object();

        /// <summary>
        /// Starts the data feeds of the widgets in this layout.
        /// </summary>
        public virtual void start_data_service()
        {
            foreach (var widget in LogicTreeHelpers.FindLogicChildren<Widget>(this))
                widget.StartDataFeed();
        }

        /// <summary>
        /// Stops the data feeds of the widgets in this layout.
        /// </summary>
        public virtual void stop_data_service()
        {
            foreach (var widget in LogicTreeHelpers.FindLogicChildren<Widget>(this))
                widget.StopDataFeed();
        }

        /// <summary>
        /// Clears the layout's "more" marker; layouts that show one override this.
        /// </summary>
        public virtual void reset_dot3()
        {
        }

        /// <summary>
        /// Shows the layout's "more" marker where it applies; layouts that show one override this.
        /// </summary>
        public virtual void RegisteredSetDot3()
        {
        }

        /// <summary>
        /// The nearest layout that holds the element, searching logical then visual parents.
        /// </summary>
        public static WidgetLayout Of(DependencyObject element)
        {
            var current = element;
            while (current != null)
            {
                var parent = LogicalTreeHelper.GetParent(current)
                    ?? (current is Visual ? VisualTreeHelper.GetParent(current) : null);
                if (parent is WidgetLayout layout)
                    return layout;
                current = parent;
            }
            return null;
        }
    }
}
