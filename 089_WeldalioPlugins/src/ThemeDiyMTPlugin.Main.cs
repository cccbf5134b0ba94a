using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Weldalio.Context;
using Weldalio.Plugin.Interface;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins
{
    /// <summary>
    /// The main part of the theme editor plug-in, which ThemeDiyMTPlugin.cs, its director and
    /// ThemeDiyMTPluginServer call. It shows one tab per theme (the
    /// built-in ones, then the user's), registers the user's themes with the theme engine, saves when an
    /// editor's Save is pressed, and answers the theme server's queries and edits of the user themes
    /// (the settings' ListThemeCells).
    /// </summary>
    public partial class ThemeDiyMTPlugin
    {
        public ThemeDiyMTPlugin(IPluginDirectorCommon director, string pluginGuid) : base(director, pluginGuid)
        {
            _weldalioTabControl = new WeldalioTabControl { TabStripPlacement = Dock.Left };
            _weldalioTabControl.SelectionChanged += _weldalioTabControl_SelectionChanged;
            _weldalioTabControl.IsVisibleChanged += _weldalioTabControl_IsVisibleChanged;
            InitThemeCellUI(GetSystemThemeCell().Where(cell => !cell.CanEdit).ToList());
            InitThemeCellUI(UserThemeCells.ToList());
            AddApplictionCurrentTheme(MTOptions.GeneralSettings.ListThemeCells, false);
            ThemeDiyControl.ThemeDiySave += ThemeDiySave;
            MTPluginContent = _weldalioTabControl;
        }

        private IEnumerable<ThemeCell> UserThemeCells => MTOptions.GeneralSettings.ListThemeCells.Where(cell => cell.CanEdit);

        private ThemeCell FindUserThemeCell(DiyTheme diyTheme)
        {
            var uniqueName = diyTheme?.TargetTheme?.UniqueName;
            return string.IsNullOrEmpty(uniqueName) ? null : UserThemeCells.FirstOrDefault(cell => cell.UniqueName == uniqueName);
        }

        /// <summary>The built-in themes, then the user's.</summary>
        public List<ThemeItem> QuerThemes()
        {
            var result = Theme.ColorSchemes.Where(scheme => Theme.IsSystemTheme(scheme.UniqueName)).Select(scheme => new ThemeItem
            {
                UniqueName = scheme.UniqueName,
                DisplayName = Theme.Languages.GetCurrentLanguageText(Theme.Strings[scheme.UniqueName]),
                IsSystem = true,
            }).ToList();
            result.AddRange(UserThemeCells.Select(cell => new ThemeItem { UniqueName = cell.UniqueName, DisplayName = cell.DisplayName, IsSystem = false }));
            return result;
        }

        /// <summary>Fills the user theme's style and colours in; false when there is no such user theme.</summary>
        public bool QuerThemeDiyColors(DiyTheme diyTheme)
        {
            var cell = FindUserThemeCell(diyTheme);
            if (cell == null)
                return false;
            diyTheme.ThemeStyle = cell.ThemeStyle;
            diyTheme.TargetTheme.DisplayName = cell.DisplayName;
            diyTheme.ColorData = cell.GetKeyValue();
            return true;
        }

        /// <summary>
        /// Adds a user theme with the given name, style and colours: its colour lists take the keys of the
        /// first stored theme (with no stored theme, every colour goes in the fill list). False for a
        /// missing, built-in or taken name.
        /// </summary>
        public bool ThemeDiyCreate(DiyTheme diyTheme)
        {
            var uniqueName = diyTheme?.TargetTheme?.UniqueName;
            if (string.IsNullOrEmpty(uniqueName) || Theme.IsSystemTheme(uniqueName)
                || MTOptions.GeneralSettings.ListThemeCells.Any(cell => cell.UniqueName == uniqueName))
                return false;
            var colors = diyTheme.ColorData ?? new Dictionary<string, string>();
            var cell = new ThemeCell
            {
                UniqueName = uniqueName,
                DisplayName = string.IsNullOrEmpty(diyTheme.TargetTheme.DisplayName) ? uniqueName : diyTheme.TargetTheme.DisplayName,
                ThemeStyle = diyTheme.ThemeStyle,
            };
            var sample = MTOptions.GeneralSettings.ListThemeCells.FirstOrDefault();
            if (sample == null)
            {
                foreach (var color in colors)
                    cell.FillColors.Add(new ObservableColorKeyValue(color.Key, color.Value));
            }
            else
            {
                CopyColors(sample.FillColors, cell.FillColors, colors);
                CopyColors(sample.TagColors, cell.TagColors, colors);
                CopyColors(sample.ContentColors, cell.ContentColors, colors);
                CopyColors(sample.LineColors, cell.LineColors, colors);
                CopyColors(sample.FunctionColors, cell.FunctionColors, colors);
            }
            MTOptions.GeneralSettings.ListThemeCells.Add(cell);
            InitThemeCellUI(new List<ThemeCell> { cell });
            ThemeDiySave();
            return true;
        }

        private static void CopyColors(IEnumerable<ObservableColorKeyValue> sample, ICollection<ObservableColorKeyValue> target, Dictionary<string, string> colors)
        {
            foreach (var color in sample)
                target.Add(new ObservableColorKeyValue(color.Key, colors.TryGetValue(color.Key, out var value) ? value : color.Value));
        }

        /// <summary>Renames the user theme (when a name is given) and sets the colours given; false when there is no such user theme.</summary>
        public bool ThemeDiyUpdate(DiyTheme diyTheme)
        {
            var cell = FindUserThemeCell(diyTheme);
            if (cell == null)
                return false;
            if (!string.IsNullOrEmpty(diyTheme.TargetTheme.DisplayName))
                cell.DisplayName = diyTheme.TargetTheme.DisplayName;
            if (diyTheme.ColorData != null)
            {
                foreach (var color in new[] { cell.FillColors, cell.TagColors, cell.ContentColors, cell.LineColors, cell.FunctionColors }.SelectMany(list => list))
                {
                    if (diyTheme.ColorData.TryGetValue(color.Key, out var value))
                        color.Value = value;
                }
            }
            foreach (var tab in _weldalioTabControl.Items.OfType<LeftTabItem>().Where(tab => tab.Tag == cell))
                tab.Header = cell.DisplayName;
            ThemeDiySave();
            return true;
        }

        /// <summary>Removes the user theme, its tab and its colour scheme; false when there is no such user theme.</summary>
        public bool ThemeDiyDelete(DiyTheme diyTheme)
        {
            var cell = FindUserThemeCell(diyTheme);
            if (cell == null)
                return false;
            RemoveUserTheme(cell);
            SaveSettings();
            return true;
        }

        /// <summary>Removes every user theme; false when there was none.</summary>
        public bool ThemeDiyClear()
        {
            var cells = UserThemeCells.ToList();
            if (cells.Count == 0)
                return false;
            cells.ForEach(RemoveUserTheme);
            SaveSettings();
            return true;
        }

        private void RemoveUserTheme(ThemeCell cell)
        {
            MTOptions.GeneralSettings.ListThemeCells.Remove(cell);
            Theme.ColorSchemes.RemoveAll(scheme => scheme.UniqueName == cell.UniqueName);
            foreach (var tab in _weldalioTabControl.Items.OfType<LeftTabItem>().Where(tab => tab.Tag == cell).ToList())
                _weldalioTabControl.Items.Remove(tab);
        }
    }
}
