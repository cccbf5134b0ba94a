/*
 * Opens a data-export window for the current security's loaded candles when the shared DataExport
 * command fires. The constructor creates the export widget. On SecurityChanged, the handler is
 * re-registered when the market differs from the last one seen. Registration is static across
 * instances: RegisterSingleHandler detaches every recorded handler under a lock and attaches only
 * this instance's, so one chart answers the command. RemoveComponent detaches it and resets the
 * stored security. The handler passes security, period, rights argument, name and the first and
 * last candle times in CandleDataEventArgs.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using CandleDataEventArgs = Weldalio.DataVisualization.Interface.CandleDataEventArgs;

namespace Weldalio.DataVisualization.Component
{
    public class DataExport : IChartFunction, ISecurSettable
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public bool IsNeedReverseNotify { get; set; }
        public IOuterDataProvider DataProvider { get; set; }
        public IGetContainer Containers { get; set; }
        public event ChartNotifyHostEventHandler NotifyHostEvent;
        public ComponentType componentType { get; } = ComponentType.DataExport;
        public List<EventType> NeededEvents { get; set; } = new()
        {
            EventType.SecurityChanged
        };
        public Security security { get; set; } = Security.BadSecurity;

        private static readonly object _registerLock = new object();
        /// <summary>
        /// Records the handlers this class attached to the shared binding, so RegisterSingleHandler
        /// detaches exactly those.
        /// </summary>
        private static List<ExecutedRoutedEventHandler> _invocationList = new List<ExecutedRoutedEventHandler>();
        /// <summary>
        /// Static, so it holds the last security seen by any instance, and a market change seen by
        /// any instance triggers re-registration.
        /// </summary>
        private static Security _preSecurity = Security.BadSecurity;

        public DataExport()
        {
            ModuleHost.CreateWidget(WidgetKeys.DataExport);
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.SecurityChanged)
            {
                var newSecurity = (e as SecurityChangedArgs).NewSecurity;
                // Only a market change re-registers. Switching between securities in the same
                // market leaves the currently attached handler in place.
                if (!_preSecurity.Market.Equals(newSecurity.Market))
                {
                    RegisterSingleHandler();
                }
                security = newSecurity;
                _preSecurity = newSecurity;
            }
        }

        private void Command_binding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter is cast directly to bool; false does nothing.
            var open = (bool)e.Parameter;
            if (open)
            {
                // With no candles loaded there is no first or last time, so no window opens.
                if (DataProvider.candleDataCollection.GetCandleSeriesData().points.Count == 0)
                {
                    return;
                }

                // The name stays empty when the realtime cache lacks the security or its name
                // field.
                string name = "";
                var cache = DataProvider.candleDataCollection.GetRealtimeCacheData();
                if (cache != null && cache.ContainsKey(security) && cache[security].ContainsKey(QuoteFields.security_name))
                {
                    name = cache[security][QuoteFields.security_name].ValueAsString();
                }

                ConsoleCommands.OpenDataExportCommand.command.Execute(new CandleDataEventArgs()
                {
                    Security = security,
                    KLinePeriod = DataProvider.candleDataCollection.KlinePeriod,
                    RightOpt = DataProvider.candleDataCollection.GetRightArgs(),
                    SecurityName = name,
                    FirstKLine = DataProvider.candleDataCollection.GetCandleSeriesData().points.First().date_time,
                    LastKLine = DataProvider.candleDataCollection.GetCandleSeriesData().points.Last().date_time,
                }, Application.Current.MainWindow);
            }
        }

        public void RemoveComponent()
        {
            lock (_registerLock)
            {
                ExecutedRoutedEventHandler handler = Command_binding_Executed;
                // Detaches only if this instance's handler is recorded; delegate equality matches
                // both method and instance. The stored security is then reset to BadSecurity.
                if (_invocationList.Remove(handler))
                {
                    ConsoleCommands.DataExportCommand.command_binding.Executed -= handler;
                    _preSecurity = Security.BadSecurity;
                }
            }
        }

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField> { };
        }

        public void RegistComponent()
        {
        }

        private void RegisterSingleHandler()
        {
            lock (_registerLock)
            {
                foreach (var handler in _invocationList)
                {
                    ConsoleCommands.DataExportCommand.command_binding.Executed -= handler;
                }
                _invocationList.Clear();
                // Attaches this instance's handler and records it so later calls can detach it.
                ConsoleCommands.DataExportCommand.command_binding.Executed += Command_binding_Executed;
                _invocationList.Add(Command_binding_Executed);
            }
        }
    }
}
