/*
 * Builds a dock layout with a top panel and a bottom panel holding a button, and wires the
 * button's click to Cal5Days.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Controls;
using System.Windows;
using Weldalio.Plugin.Interface;
using Weldalio.Core.DataModel;
using Weldalio.Api.Quotes;
namespace Weldalio.Widgets
{    
    public class CompareTool : UserControl
    {
        DatePicker picker = null;        
        Button btn_cal = null;
        public  CompareTool()
        {
            picker = new DatePicker();
            btn_cal = new Button() { Content = "计算5日" };
            var p = new DockPanel();
            Content = p;
          
            var pt = new DockPanel() { Margin = new Thickness(6, 4, 6, 4) };
            var pd = new DockPanel() { Margin = new Thickness(6, 0, 0, 4) };
            // The bottom panel is added last, and a DockPanel fills its remaining space with its
            // last child by default, so pd takes everything below pt.
            DockPanel.SetDock(pt, Dock.Top);
            DockPanel.SetDock(pd, Dock.Bottom);
            p.Children.Add(pt);
            p.Children.Add(pd);
            pd.Children.Add(btn_cal);

            btn_cal.Click += (sender, e) => { Cal5Days(); };
        }
                
        public void Cal5Days()
        {
           
        }

        /// <summary>
        /// Delegates to Cal5Days, as the click lambda does.
        /// </summary>
        void OnCal5DaysClick(object sender, RoutedEventArgs e)
        {
            Cal5Days();
        }
    }
}
