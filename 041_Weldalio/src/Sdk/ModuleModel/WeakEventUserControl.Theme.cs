using System;
using Weldalio.UI;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// The theme events a WeakEventUserControl listens to, and their handlers.
    /// </summary>
    public partial class WeakEventUserControl
    {
        partial void ListenToThemeEvents()
        {
            if (!(this is IWeekEventListenerNode || this is IWeekEventLanguage || this is IWeekEventFont || this is INewThemeColorChangedInterface))
                return;
            Weldalio.Sdk.ThemeColorEventMananger.AddListener(Weldalio.UI.Theme.current, this);
            Weldalio.Sdk.ThemeLanguageEventManager.AddListener(Weldalio.UI.Theme.current, this);
            Weldalio.Sdk.ThemeFontSizeEventMananger.AddListener(Weldalio.UI.Theme.current, this);
        }

        partial void DispatchThemeEvent(Type managerType, object sender, EventArgs e, ref bool handled)
        {
            if (managerType == typeof(Weldalio.Sdk.ThemeLanguageEventManager) && this is IWeekEventLanguage language)
                handled |= language.LanguageChangedEvent(managerType, sender, e);
            else if (managerType == typeof(Weldalio.Sdk.ThemeFontSizeEventMananger) && this is IWeekEventFont font)
            {
                font.FontSizeChangedEvent(managerType, e);
                handled = true;
            }
            else if (managerType == typeof(Weldalio.Sdk.ThemeColorEventMananger) && this is INewThemeColorChangedInterface colour)
            {
                colour.HandleThemeColorChanged();
                handled = true;
            }
        }
    }
}
