/*
 * Lists theme colour schemes as tabs and lets the user edit and apply them. Each saved ThemeCell
 * becomes a LeftTabItem, and its ThemeDiyControl editor is built only when that tab is first
 * selected. Saving persists the settings, then rebuilds every stored cell as a colour scheme
 * cloned from a light or dark base with the edited brushes laid over it. The scheme is reapplied
 * when it is the current theme. The data-feed and message overrides are empty.
 */
using Weldalio.Context;
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Microsoft.Scripting.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 外观设置
    /// </summary>
    public partial class ThemeDiyMTPlugin : MTPluginBase<ThemeDiyMTOptions, ThemeDiyMTGeneralSettings, ThemeDiyMTSecureSettings>
    {
        public override bool isLogicSealMember { get; set; }

        private WeldalioTabControl _weldalioTabControl;
        /// <summary>
        /// When the control becomes visible, selects the tab whose cell matches Theme.LastThemeName
        /// so the editor opens on the active theme; if nothing matches, the selection is left
        /// unchanged.
        /// </summary>
        private void _weldalioTabControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //窗体打开的话
            if ((bool)e.NewValue)
            {
                foreach (var tab in _weldalioTabControl.Items)
                {
                    if (tab is LeftTabItem _Tab)
                    {
                        if (_Tab.Tag is ThemeCell themeCell)
                        {
                            if (themeCell.UniqueName == Theme.LastThemeName)
                            {
                                _weldalioTabControl.SelectedItem = _Tab;
                                break;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Settings are written first, then every cell is rebuilt with forceUpdate true, including
        /// cells that already have a registered scheme.
        /// </summary>
        private void ThemeDiySave()
        {
            SaveSettings();
            AddApplictionCurrentTheme(MTOptions.GeneralSettings.ListThemeCells, true);
        }
        private void _weldalioTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_weldalioTabControl.SelectedItem is LeftTabItem _Tab)
            {
                // A Tag with null Content means the editor hasn't been built yet; building it here
                // leaves unopened tabs empty and reuses the editor on later selections.
                if (_Tab.Tag != null && _Tab.Content == null)
                {
                    _Tab.Content = new ThemeDiyControl() { DataContext = _Tab.Tag };
                } 
            }
        }
        /// <summary>
        /// Builds one cell per registered scheme and uses the first saved cell only as a template
        /// for the colour keys, whose values are then overwritten from the scheme. Returns an empty
        /// list when no cell is saved. A scheme named "ThemeLight" gets ThemeStyle Light, and every
        /// other name gets Dark.
        /// </summary>
        private List<ThemeCell> GetSystemThemeCell()
        {
            List<ThemeCell> result = new List<ThemeCell>();
            ThemeCell sampleThemeCell = MTOptions.GeneralSettings.ListThemeCells.FirstOrDefault();
            if (sampleThemeCell != null)
            {
                foreach (ThemeColorScheme colorScheme in Theme.ColorSchemes)
                {
                    var themeCell = new ThemeCell
                    {
                        UniqueName = colorScheme.UniqueName,
                        DisplayName = Theme.Languages.GetCurrentLanguageText(Theme.Strings[colorScheme.UniqueName]),
                        ThemeStyle = colorScheme.UniqueName.Equals("ThemeLight") ? ThemeStyles.Light : ThemeStyles.Dark,
                    };
                    // New objects are made for each key, so later writes to these cells leave the
                    // template cell's values unchanged.
                    themeCell.FillColors.AddRange(sampleThemeCell.FillColors.Select(x => new ObservableColorKeyValue(x.Key, x.Value)));
                    themeCell.TagColors.AddRange(sampleThemeCell.TagColors.Select(x => new ObservableColorKeyValue(x.Key, x.Value)));
                    themeCell.ContentColors.AddRange(sampleThemeCell.ContentColors.Select(x => new ObservableColorKeyValue(x.Key, x.Value)));
                    themeCell.LineColors.AddRange(sampleThemeCell.LineColors.Select(x => new ObservableColorKeyValue(x.Key, x.Value)));
                    themeCell.FunctionColors.AddRange(sampleThemeCell.FunctionColors.Select(x => new ObservableColorKeyValue(x.Key, x.Value)));
                    result.Add(themeCell);
                    GetColor(colorScheme, themeCell.FillColors);
                    GetColor(colorScheme, themeCell.TagColors);
                    GetColor(colorScheme, themeCell.ContentColors);
                    GetColor(colorScheme, themeCell.LineColors);
                    GetColor(colorScheme, themeCell.FunctionColors);
                }
            }
            return result;
        }
        private void InitThemeCellUI(List<ThemeCell> cells)
        {
            if (cells == null)
            {
                return;
            }
            foreach (ThemeCell themeCell in cells)
            {
                LeftTabItem _Tab = new LeftTabItem() { Tag = themeCell };
                // Editable cells show their stored name; other cells bind the header to the
                // resource keyed by their UniqueName.
                if (themeCell.CanEdit)
                {
                    _Tab.Header = themeCell.DisplayName;
                }
                else
                {
                    _Tab.SetResourceReference(LeftTabItem.HeaderProperty, themeCell.UniqueName);
                }
                _weldalioTabControl.Items.Add(_Tab);
            }
        }
        /// <summary>
        /// With forceUpdate false, only cells whose UniqueName has no registered scheme are added;
        /// with true, every cell is rebuilt. Only the forced path reapplies a rebuilt scheme that
        /// matches the current theme.
        /// </summary>
        private void AddApplictionCurrentTheme(List<ThemeCell> diyThemecells,bool forceUpdate)
        {
            if(diyThemecells == null)
            {
                return;
            }
            foreach(ThemeCell cell in diyThemecells)
            {
                if(Theme.ColorSchemes.FirstOrDefault(t=>t.UniqueName == cell.UniqueName) is null || forceUpdate)
                {
                    // Dark cells start from a copy of ThemeDarkBlue and all others from
                    // ThemeLight, so keys left out of SetBrush keep that base's brushes.
                    ThemeColorScheme colorScheme = Theme.CloneColorScheme(cell.ThemeStyle == ThemeStyles.Dark ? "ThemeDarkBlue" : "ThemeLight");
                    colorScheme.UniqueName = cell.UniqueName;
                    colorScheme.DisplayName = cell.DisplayName;
                    SetBrush(colorScheme, cell.FillColors);
                    SetBrush(colorScheme, cell.TagColors);
                    SetBrush(colorScheme, cell.ContentColors);
                    SetBrush(colorScheme, cell.LineColors);
                    SetBrush(colorScheme, cell.FunctionColors);
                    Theme.AddThemeColorScheme(colorScheme);
                    if (colorScheme.UniqueName == Theme.LastThemeName && forceUpdate)
                    {
                        Theme.UpdateTheme(colorScheme, Weldalio.Sdk.Config.SystemConfig.Instance.BaseSet.RaiseFallMode, true);
                    }
                }
            }
        }
        /// <summary>
        /// Writes each key's scheme colour as text, e.g. "#FF1E1E1E"; keys the scheme has no brush
        /// for keep the value copied from the template.
        /// </summary>
        private void GetColor(ThemeColorScheme colorScheme, System.Collections.ObjectModel.ObservableCollection<ObservableColorKeyValue> Colors)
        {
            foreach (var value in Colors)
            {
                var brush = colorScheme.GetSolidColorBrush(value.Key);
                if (brush != null)
                {
                    value.Value = $"{brush.Color}";
                }
            }
        }
        /// <summary>
        /// Entries flagged IsBad are skipped and leave the cloned base brush in place.
        /// </summary>
        private void SetBrush(ThemeColorScheme colorScheme, System.Collections.ObjectModel.ObservableCollection<ObservableColorKeyValue> Colors)
        {
            foreach (var value in Colors)
            {
                if (!value.IsBad)
                {
                    colorScheme.ModifyBrush(value.Key, value.BrushValue);
                }
            }
        }
        /// <summary>
        /// When the base load returns null, loads from the default settings file path and rebuilds
        /// MTOptions from the result; when the base load succeeds, MTOptions is not set here.
        /// </summary>
        public override PluginSettings TryLoadSettings()
        {
            var serializedSettings = base.TryLoadSettings();
            if (serializedSettings == null)
            {
                serializedSettings = this.DefaultTryLoadSettings(this.SystemDefaultGetSerializeSettingsFilePath());
                MTOptions = new ThemeDiyMTOptions(serializedSettings);
            }
            return serializedSettings;
        }

        public override void CastMessage(PluginMessageArgs args)
        {
        }

        public override void MarketChanged(string market)
        {
        }

        public override void ReceviceMessage(PluginMessageArgs args)
        {
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }
    }
}
