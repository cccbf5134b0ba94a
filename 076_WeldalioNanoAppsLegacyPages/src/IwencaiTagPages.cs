using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk.ModuleModel;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// The stock-picking page (the main widget's <see cref="PageNames.IwencaiPage"/>): a home tab with the
    /// i-wencai selected securities (the module of <see cref="WidgetKeys.IwencaiSelectedSecurities"/>) and the
    /// i-wencai question page, made when its tab is first chosen.
    /// </summary>
    public class IwencaiTagPages : WidgetLayout
    {
        private readonly WidgetContainer main_tab = new WidgetContainer(true) { BorderThickness = new Thickness(0) };

        public IwencaiTagPages()
        {
            Name = PageNames.IwencaiPage;
            main_tab.AddWidget_Animation(ModuleHost.CreateWidget(WidgetKeys.IwencaiSelectedSecurities), null, "首页");
            var wencai = main_tab.AddWidget_Animation(null, null, "i问财");
            main_tab.SelectionChanged += (sender, e) =>
            {
                if (main_tab.SelectedItem == wencai && wencai.Content == null)
                {
                    wencai.Content = new IwencaiPage();
                }
            };
            main_tab.SelectedIndex = 0;
            Content = main_tab;
        }
    }
}
