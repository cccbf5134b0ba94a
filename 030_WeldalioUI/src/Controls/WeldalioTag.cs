/*
 * Radio-button tag whose content and icon settings are bound through resource references and
 * attached properties. When a handler is attached, presses on the template's icon border raise
 * IconMouseDown instead of acting as a normal button press.
 */
using Weldalio.UI.Attach;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    public class WeldalioTag : RadioButton
    {
        public TagType TagType { get; set; }

        private string _ContentKey = string.Empty;

        /// <summary>
        /// Content follows the resource under this key, so it updates when that resource changes.
        /// </summary>
        public string ContentKey
        {
            get { return _ContentKey; }
            set
            {
                _ContentKey = value;
                SetResourceReference(ContentProperty, value);
            }
        }

        private Stretch _IconStretch;

        /// <summary>
        /// Only stored in the field; the setter applies it nowhere else.
        /// </summary>
        public Stretch IconStretch
        {
            get { return _IconStretch; }
            set
            {
                if (_IconStretch != value)
                    _IconStretch = value;
            }
        }

        /// <summary>
        /// Write-only: the value is a resource key, and the icon geometry attached property follows
        /// that resource.
        /// </summary>
        public string IconGeometry
        {
            set
            {
                SetResourceReference(WeldalioIconElement.GeometryProperty, value);
            }
        }

        public Dock IconDockKey
        {
            set
            {
                SetResourceReference(WeldalioIconElement.DockProperty, value);
            }
        }

        public bool UseDefPadding
        {
            set
            {
                SetValue(WeldalioBorderElement.UseDefPaddingProperty, value);
            }
        }

        public WidgetSize Size
        {
            set
            {
                SetValue(WeldalioInfoElement.WidgetSizeProperty, value);
            }
        }

        private const string _elementPathName = "Path_Border";
        private Border _elementPath;

        public event MouseButtonEventHandler IconMouseDown;

        /// <summary>
        /// Tags are skipped in Tab navigation and start at the small size.
        /// </summary>
        public WeldalioTag()
        {
            IsTabStop = false;
            Margin = new Thickness(1);
            Size = WidgetSize.Small;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Without this part, icon presses are handled as ordinary button presses.
            _elementPath = GetTemplateChild(_elementPathName) as Border;
            if (_elementPath != null)
            {
                _elementPath.PreviewMouseDown += (sender, args) =>
                {
                    // The press is consumed only when there is a subscriber; marking it handled
                    // keeps later handlers that skip handled events from acting on it, so the
                    // event replaces the normal press.
                    if (IconMouseDown != null)
                    {
                        IconMouseDown(this, args);
                        args.Handled = true;
                    }
                };
            }
        }
    }
}
