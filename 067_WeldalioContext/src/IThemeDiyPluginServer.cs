/*
 * Contract for managing user-defined themes: creating, updating, deleting and clearing them,
 * listing them and selecting one by unique name. IsOverMaxCount checks the MaxCount limit.
 */
using System.Collections.Generic;

namespace Weldalio.Context
{
    public interface IThemeDiyPluginServer : IContextService
    {
        int MaxCount { get; set; }

        bool QuerThemeColors(DiyTheme diyTheme);

        bool CreateTheme(DiyTheme diyTheme);

        bool UpdateTheme(DiyTheme diyTheme);

        bool DeleteTheme(DiyTheme diyTheme);

        bool ClearTheme();

        void SetCurrentTheme(string uniqueName);

        List<ThemeItem> QuerThemes();

        bool IsOverMaxCount();

        void Show();
    }
}
