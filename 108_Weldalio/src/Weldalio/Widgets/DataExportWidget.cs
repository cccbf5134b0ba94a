/*
 * Opens a modal data-export window when the console's open-data-export command runs with candle
 * data as its parameter. A static handler, attached once in the static constructor, builds the
 * window with a single tab that hosts a CandleDataExportControl filled from the command arguments.
 * The widget instance itself does nothing on market change or on data-feed start and stop.
 */
using Weldalio.Context;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
namespace Weldalio.Widgets
{
    /// <summary>
    /// 数据导出
    /// </summary>
    public class DataExportWidget : Widget, ISecuritySettable
    {       
        /// <summary>
        /// Always reports true, and any assigned value is ignored.
        /// </summary>
        public override bool isLogicSealMember { get =>  true; set { } }

        /// <summary> 安全上下文。</summary>
        public Core.Security Security { get; set; } = Core.Security.BadSecurity;

        /// <summary>
        /// Runs once, the first time the type is used, so this class handles the command only after
        /// a DataExportWidget is created or a static member is touched; every instance shares the
        /// one handler.
        /// </summary>
        static DataExportWidget()
        {
            ConsoleCommands.OpenDataExportCommand.command_binding.Executed += Command_binding_Executed;
        }

        public DataExportWidget(ViewableModule parent_module) : base(parent_module) { }

        private static void Command_binding_Executed(object sender, ExecutedRoutedEventArgs e)
        {            
            // Any parameter that is not CandleDataEventArgs, including null, makes the command do
            // nothing.
            var args = e.Parameter as CandleDataEventArgs;
            if (args != null)
            {
                var openwindow = new WeldalioWindow() { Height = 400, Width = 670, Title = Languages.GetCurrentLanguageText("数据导出"), WindowStartupLocation = WindowStartupLocation.CenterOwner };
                openwindow.EnableEscapeQuit();
                openwindow.SetBackgroundKey(BrushKeys.F1);
                openwindow.HideMaxAndMinBtn();
                openwindow.SetTitleContent(Languages.GetCurrentLanguageText("数据导出"));
                var weldalioTabControl = new WeldalioTabControl();
                weldalioTabControl.Items.Add(CreateCandleTabItem(args));
                openwindow.Content = weldalioTabControl;
                // Blocks the caller until the export window is closed.
                openwindow.ShowDialog();
            }
        }

        /// <summary>
        /// Copies the security, period, name, first and last candle and RightOpt from the command
        /// arguments into the export control, so it exports the range the sender supplied.
        /// </summary>
        private static TabItem CreateCandleTabItem(CandleDataEventArgs args)
        {
            var block = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5), Text = Languages.GetCurrentLanguageText("K线报表") };                                                                                                         
            return new TabItem()
            {
                Width = 130,
                Height = 38,
                Header = block,
                Content = new CandleDataExportControl() { Security = args.Security, KLinePeriod = args.KLinePeriod, SecurityName = args.SecurityName, FirstKLine = args.FirstKLine, LastKLine = args.LastKLine, RightOpt = args.RightOpt }
            };
        }

        /// <summary>
        /// 市场切换事件触发
        /// </summary>
        public override void MarketChanged(string market)
        {
           
        }

        /// <summary>
        /// 开启数据推送
        /// </summary>
        public override void StartDataFeed()
        {

        }

        /// <summary>
        /// 关闭数据推送
        /// </summary>
        public override void StopDataFeed()
        {
        }
    }
}
