/*
 * Connects a chart component to a shared command that opens the candle report page for the current
 * security. When a SecuritySet event brings a security from a different market than the last one
 * seen, the instance detaches every handler held in the static list and attaches its own, so at
 * most one handler from these instances is attached to the command's binding. When the command
 * runs, the handler either opens the report page or consumes the key. Opening the page passes the
 * security, its name, period, right option and first and last candle times. When the group setting
 * is off and the report page is on top, the handler instead consumes the key and posts a
 * keystroke. RemoveComponent detaches the instance's handler and resets the shared market memory.
 */
using System;
using Weldalio.Core.DataModel;
using Weldalio.DataVisualization.Interface;
using Weldalio.Core;
using Weldalio.Context;
using static Weldalio.UI.Theme;
using Weldalio.UI.Theming;
using System.Drawing;
using Point = System.Windows.Point;
using Brushes = System.Windows.Media.Brushes;
using System.Windows.Threading;
using System.Linq;
using System.Windows;
using Weldalio.UI.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using Weldalio.Util;
using System.Windows.Input;
using Weldalio.Sdk;
using ISecuritySettable = Weldalio.Context.ISecuritySettable;
using Weldalio.Context.Misc;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using BratenorKeyInput = Weldalio.Sdk.BratenorKeyInput;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.DataVisualization.Component
{
    public class CandleLineReport : IChartFunction, ISecuritySettable
    {
        public ITrendOuterDataProvider trendDataCollection { get; set; }
        public ICandleOuterDataProvider candleDataCollection { get; set; }
        public ITickOuterDataProvider tickDataCollection { get; set; }
        /// <summary>
        /// Of the providers, this is the only one read here: its candle collection supplies the
        /// series points, realtime cache, period and right option.
        /// </summary>
        public IOuterDataProvider DataProvider { get; set; }
        public IGetContainer Containers { get; set; }

        public event ChartNotifyHostEventHandler NotifyHostEvent;
        public bool IsNeedReverseNotify { get; set; }

        public ComponentType componentType { get; } = ComponentType.CandleReport;

        /// <summary>
        /// Subscribes only to SecuritySet, the one event type OnNotifyCustomizedEvent acts on.
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>() { EventType.SecuritySet };

        public Security Security { get; set; } = Security.BadSecurity;

        /// <summary>
        /// Guards the static handler list and market memory, which every instance shares, during
        /// registration and removal.
        /// </summary>
        static readonly object _registerLock = new object();

        /// <summary>
        /// Holds the handler currently attached to the command binding; RegisterSingleHandler keeps
        /// it at no more than one entry.
        /// </summary>
        static List<ExecutedRoutedEventHandler> _invocationList = new List<ExecutedRoutedEventHandler>();

        /// <summary>
        /// Last security seen by any instance; its market decides whether the next SecuritySet
        /// re-registers. RemoveComponent resets it to BadSecurity.
        /// </summary>
        static Security _preSecurity = Security.BadSecurity;
        public CandleLineReport()
        {
            
        }
       

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            switch (type)
            {
                case EventType.SecuritySet:
                    var security = (e as SecurityChangedArgs).NewSecurity;
                    // Re-registration happens only on a market change, so switching between two
                    // securities of one market leaves the attached handler in place, even when it
                    // belongs to another instance.
                    if (!_preSecurity.Market.Equals(security.Market))
                    {
                        RegisterSingleHandler();
                    }
                    Security = security;
                    _preSecurity = security;
                    break;
                default:
                    break;
            }
        }

        private void Command_binding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Unhandled key presses take the first branch, and a true Boolean parameter opens the
            // report directly; any other parameter is ignored.
            if (e.Parameter is KeyEventArgs && !((e.Parameter as KeyEventArgs).Handled))
            {
                // The setting is read as a string, and only the exact text "true" counts as on.
                if (personal_center.instance.GetValue("function_set/information/candle_chart_group_visible") == "true")
                {
                    WeldalioBratenor.Current.SendActionNew(24908, new BratenorKeyInput { Key_value = Key.Z }, WeldalioBratenor.NoneMouse, "个股", "k线", "F1");
                    ShowCandleReport();
                    (e.Parameter as KeyEventArgs).Handled = true;
                }
                else
                {
                    FrameworkElement candlereportWidgetLayout = ModuleHost.Product.MainWidget.FindWidgetLayoutByName(PageNames.CandleReportPage);
                    // Compares by reference against the last entry of PageStack, the page on top,
                    // so the key is consumed only while the report page is showing.
                    if (ModuleHost.Product.MainWidget.PageStack[ModuleHost.Product.MainWidget.PageStack.Count - 1] == candlereportWidgetLayout)
                    {
                        (e.Parameter as KeyEventArgs).Handled = true;
                        // Instead of opening the page again, posts a keystroke through the Win32
                        // keybd_event call.
                        WinApi.keybd_event(0x1B, 0, 0, 0);
                    }
                }
            }
            else if(e.Parameter is Boolean && (bool)e.Parameter)
            {
                ShowCandleReport();
            }
        }

        private void ShowCandleReport()
        {
            // Nothing opens when the security may not show the report or the series has no points,
            // which also keeps First() and Last() below from running on an empty list.
            if (!Security.CanShowKLineReportExport() || DataProvider.candleDataCollection.GetCandleSeriesData().points.Count == 0)
                return;
            string name = "";
            var _realtimeData = DataProvider.candleDataCollection.GetRealtimeCacheData();
            // The name stays empty unless the realtime cache holds a security_name field for this
            // security.
            if (_realtimeData != null && _realtimeData.ContainsKey(Security) && _realtimeData[Security].ContainsKey(QuoteFields.security_name))
            {
                name = _realtimeData[Security][QuoteFields.security_name].ValueAsString();
            }
            ModuleHost.Product.MainWidget.GotoPage(PageNames.CandleReportPage, new KeyboardElfResultCastArgs
            {
                new_security = Security,
                source = new CandleDataEventArgs
                {
                    Security = Security,
                    SecurityName = name,
                    KLinePeriod = DataProvider.candleDataCollection.KlinePeriod,
                    RightOpt = DataProvider.candleDataCollection.GetRightArgs(),
                    FirstKLine = DataProvider.candleDataCollection.GetCandleSeriesData().points.First().date_time,
                    LastKLine = DataProvider.candleDataCollection.GetCandleSeriesData().points.Last().date_time
                }
            });
        }



        public void RemoveComponent()
        {
            lock (_registerLock)
            {
                // A delegate built from the same method and instance compares equal to the stored
                // one, which is what lets Remove find it.
                ExecutedRoutedEventHandler handler = Command_binding_Executed;
                // Only the instance whose handler is in the list detaches it and resets
                // _preSecurity; removing an instance whose handler was already replaced changes
                // nothing.
                if (_invocationList.Remove(handler))
                {
                    ConsoleCommands.ShowCandleReportCommand.command_binding.Executed -= handler;
                    _preSecurity = Security.BadSecurity;
                }
            }
        }

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void RegistComponent()
        {
        }

        private void RegisterSingleHandler()
        {
            lock (_registerLock)
            {
                // Detaches the handlers of earlier instances before attaching this one, so a
                // command execution runs a single handler from this class.
                foreach (var invocation in _invocationList)
                {
                    ConsoleCommands.ShowCandleReportCommand.command_binding.Executed -= invocation;
                }
                _invocationList.Clear();
                ConsoleCommands.ShowCandleReportCommand.command_binding.Executed += Command_binding_Executed;
                _invocationList.Add(Command_binding_Executed);
            }
        }
    }

}
