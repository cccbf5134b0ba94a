using System.Windows;
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// The component library's window, one for the program (<see cref="CustomPageManager.CustomWidgetSettingBox"/>):
    /// it hosts the component library plug-in, whose widgets a click or drag floats into the page.
    /// Closing it only hides it, so the next Show finds it as it was left.
    /// </summary>
    public class CustomWidgetSettingBox : WeldalioWindow
    {
        public const string ComponentLibraryPluginId = "ComponentLibraryMT";

        /// <summary>The hosted box; null where the component library plug-in is not registered.</summary>
        public ICustomWidgetBox WidgetBox { get; }

        public CustomWidgetSettingBox() : base(needMinimizeButton: false, needMaximizeButton: false)
        {
            Title = Theme.Languages.GetCurrentLanguageText("组件库");
            Width = 360;
            Height = 600;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            WidgetBox = PluginInfoFactory.CreatePlugin(ComponentLibraryPluginId) as ICustomWidgetBox;
            if (WidgetBox is UIElement element)
            {
                Child.Children.Add(element);
            }
            Closing += (sender, e) =>
            {
                e.Cancel = true;
                HideBox();
            };
        }

        public void HideBox()
        {
            Hide();
        }

        /// <summary>The floated widgets follow the page's security.</summary>
        public void SetSecurity(Security security)
        {
            if (WidgetBox != null)
            {
                WidgetBox.TargetSecurity = security;
            }
        }

        /// <summary>The window's brushes follow the theme by key; the hosted box redraws what it set itself.</summary>
        public void ChangedTheme()
        {
            (WidgetBox as INewThemeColorChangedInterface)?.HandleThemeColorChanged();
        }
    }
}
