using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace Weldalio.Sdk
{
    /// <summary>
    /// One application-wide command: a routed command that a caller executes on a window
    /// (<c>command.Execute(args, window)</c> or <see cref="ExecuteCommand"/>), and the binding whose
    /// Executed handlers receive it. <see cref="command_binding"/> is registered for every Window, so
    /// it takes the command on any window that has no binding of its own; <see cref="GetCommandBinding"/>
    /// gives one window its own binding, which WPF consults before the shared one for that window.
    /// </summary>
    public class ConsoleCommand
    {
        private readonly ConditionalWeakTable<Window, CommandBinding> window_bindings = new ConditionalWeakTable<Window, CommandBinding>();

        public ConsoleCommand()
        {
            command = new RoutedCommand();
            command_binding = new CommandBinding(command);
            CommandManager.RegisterClassCommandBinding(typeof(Window), command_binding);
        }

        public RoutedCommand command { get; }

        public CommandBinding command_binding { get; }

        /// <summary>The binding of one window (the shared binding when no window is given).</summary>
        public CommandBinding GetCommandBinding(Window window)
        {
            if (window == null)
                return command_binding;
            return window_bindings.GetValue(window, w =>
            {
                var binding = new CommandBinding(command);
                w.CommandBindings.Add(binding);
                return binding;
            });
        }

        public void ExecuteCommand(object parameter, IInputElement target)
        {
            command.Execute(parameter, target);
        }

        public void Execute(object parameter, IInputElement target)
        {
            command.Execute(parameter, target);
        }
    }

    /// <summary>
    /// The application's commands, by the names their senders and handlers use.
    /// </summary>
    public static class ConsoleCommands
    {
        public static readonly ConsoleCommand active_f10_command = new ConsoleCommand();
        public static readonly ConsoleCommand active_sub_page_tabitem = new ConsoleCommand();
        public static readonly ConsoleCommand AddOverlapCommand = new ConsoleCommand();
        public static readonly ConsoleCommand app_key_down_apply_command = new ConsoleCommand();
        public static readonly ConsoleCommand app_module_shrink_spage = new ConsoleCommand();
        public static readonly ConsoleCommand app_reload_drawline_command = new ConsoleCommand();
        public static readonly ConsoleCommand app_set_foucs_command = new ConsoleCommand();
        public static readonly ConsoleCommand app_setf1f2_Secutity = new ConsoleCommand();
        public static readonly ConsoleCommand app_window_active_command = new ConsoleCommand();
        public static readonly ConsoleCommand app_zoom_drawline_command = new ConsoleCommand();
        public static readonly ConsoleCommand AuctionChangedCommand = new ConsoleCommand();
        public static readonly ConsoleCommand chart_titile_bar_command = new ConsoleCommand();
        public static readonly ConsoleCommand command_respond = new ConsoleCommand();
        public static readonly ConsoleCommand create_page_command = new ConsoleCommand();
        public static readonly ConsoleCommand DanmakuSendCommand = new ConsoleCommand();
        public static readonly ConsoleCommand DataExportCommand = new ConsoleCommand();
        public static readonly ConsoleCommand DeleteOverlapCommand = new ConsoleCommand();
        public static readonly ConsoleCommand Discoverpage_url_change_cast = new ConsoleCommand();
        public static readonly ConsoleCommand esc_return_command = new ConsoleCommand();
        public static readonly ConsoleCommand F10_url_change_cast = new ConsoleCommand();
        public static readonly ConsoleCommand future_helper_command = new ConsoleCommand();
        public static readonly ConsoleCommand future_quotes_command = new ConsoleCommand();
        public static readonly ConsoleCommand get_security_args_command = new ConsoleCommand();
        public static readonly ConsoleCommand goto_summary_rank_page = new ConsoleCommand();
        public static readonly ConsoleCommand IndicatorOperationCommand = new ConsoleCommand();
        public static readonly ConsoleCommand IndicatorRenameCommand = new ConsoleCommand();
        public static readonly ConsoleCommand InfoMineCommand = new ConsoleCommand();
        public static readonly ConsoleCommand Iwencai_url_change_cast = new ConsoleCommand();
        public static readonly ConsoleCommand keyboard_elf_popup = new ConsoleCommand();
        public static readonly ConsoleCommand keyboard_elf_result_cast = new ConsoleCommand();
        public static readonly ConsoleCommand KXYDCommand = new ConsoleCommand();
        public static readonly ConsoleCommand LeftSideBarChangeCommand = new ConsoleCommand();
        public static readonly ConsoleCommand MSSaveInSingleWindow = new MSSaveCommand();
        public static readonly ConsoleCommand notify_reloadconditionline_command = new ConsoleCommand();
        public static readonly ConsoleCommand notify_reloadwarnline_command = new ConsoleCommand();
        public static readonly ConsoleCommand notify_warnline_command = new ConsoleCommand();
        public static readonly ConsoleCommand NotifyPeriodCommand = new ConsoleCommand();
        public static readonly ConsoleCommand OpenDataExportCommand = new ConsoleCommand();
        public static readonly ConsoleCommand OpenModuleToolBoxCommand = new ConsoleCommand();
        public static readonly ConsoleCommand OpenPluginWindowCommand = new ConsoleCommand();
        public static readonly ConsoleCommand OpenQuotePageRightPageCommand = new ConsoleCommand();
        public static readonly ConsoleCommand primary_tab_active_command = new ConsoleCommand();
        public static readonly ConsoleCommand quotation_active_sub_page_tabitem = new ConsoleCommand();
        public static readonly ConsoleCommand quotation_period_change_command = new ConsoleCommand();
        public static readonly ConsoleCommand RiseTypeChangeCommand = new ConsoleCommand();
        public static readonly ConsoleCommand ShowBigTradeCommand = new ConsoleCommand();
        public static readonly ConsoleCommand ShowCandleReportCommand = new ConsoleCommand();
        public static readonly ConsoleCommand ShowCustomPageWindowCommond = new ConsoleCommand();
        public static readonly ConsoleCommand ShowF10Command = new ConsoleCommand();
        public static readonly ConsoleCommand ShowGarviTiaCourierCommand = new ConsoleCommand();
        public static readonly ConsoleCommand ShowImportantEvents = new ConsoleCommand();
        public static readonly ConsoleCommand ShowLimitAnalysis = new ConsoleCommand();
        public static readonly ConsoleCommand ShowUnderlyingStockLineCommand = new ConsoleCommand();
        public static readonly ConsoleCommand ShowValuationLineCommand = new ConsoleCommand();
        public static readonly ConsoleCommand small_window_awake_main_window = new ConsoleCommand();
        public static readonly ConsoleCommand SwitchBottomTabCommand = new ConsoleCommand();
        public static readonly ConsoleCommand TrendPlaybackUpdateCommand = new ConsoleCommand();
        public static readonly ConsoleCommand WebBrowserChangeCommand = new ConsoleCommand();
    }
}
