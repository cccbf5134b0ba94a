/*
 * Measures how long a page takes to build and reports the milliseconds to the log and, above a
 * threshold, to APM as a pc-pagecreate timer. The clock starts at construction and the result is
 * reported by End or by Dispose. When hooked to an element's Loaded event, it first waits until
 * every Widget among the element's logical children has loaded, or 8 seconds pass.
 */
using Weldalio.Core.Protocols;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;

namespace Weldalio.Sdk.ApmReport
{

    public struct RecordData
    {
        public string PageName;
        public string SubPageName;
        public long Data;

        public string AsJson()
        {
            // Null names are left out of the JSON, e.g. {"PageName":"Home","Data":42} when
            // SubPageName is null. Empty strings are kept.
            return JsonSerializer.Serialize(new { PageName, SubPageName, Data }, new JsonSerializerOptions() { IgnoreNullValues = true });
        }
    }

    public class TimeRecord : IDisposable
    {
        public bool MeasureLoadedOnly { get; set; } = false;
        



        private Stopwatch _watch = new Stopwatch();
        public string ModuleName { get; set; } = string.Empty;
        public string PageName { get; set; } = string.Empty;
        public string SubPageName { get; set; } = string.Empty;
        /// <summary>
        /// In milliseconds. Only times strictly above it go to APM, so 10 ms is dropped and 11 ms
        /// is posted; the log line ignores the threshold.
        /// </summary>
        public int Threshold { get; set; } = 10;
        public bool IsNeedLogged { get; set; } = true;
        public bool IsPostToApm { get; set; } = true;
        public bool ReportOnDispose { get; set; } = true;
        private long _elapsedTime = 0;

        public TimeRecord() 
        {
            Begin();
        }

        public void Begin()
        {
            _watch.Restart();
        }

        /// <summary>
        /// Reporting stops the clock, but a later Dispose reports again unless ReportOnDispose has
        /// been cleared.
        /// </summary>
        public void End(bool isReport = true)
        {
            if (isReport)
            {
                DoReport();
            }
        }

        public TimeSpan Elapsed => _watch.Elapsed;
        const string Metric_LoadPage = "pc-pagecreate";

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Reporting comes before the stopwatch is released because DoReport reads it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (ReportOnDispose)
            {
                DoReport();
            }

            if (disposing)
            {
                _watch = null;
            }
        }

        private void DoReport()
        {
            // Stopping first fixes the value, so the APM post and the log line show the same
            // figure.
            _watch.Stop();
            _elapsedTime = _watch.ElapsedMilliseconds;
            if (IsPostToApm && _elapsedTime > Threshold)
            {
                var rec = new RecordData
                {
                    Data = _elapsedTime,
                    PageName = PageName,
                    SubPageName = SubPageName
                };
                PostCostTimeMetricToApm(rec);
            }

            if (IsNeedLogged)
            {
                Logger.Info($"TimeRecord {ModuleName} {PageName} {SubPageName}: {_elapsedTime}ms");
            }
        }

        private void PostCostTimeMetricToApm(RecordData rec)
        {
            PerformanceMonitor.PostLogToApm(Metric_LoadPage, "apm_load_timer", ModuleName, "Timer", "0", rec.AsJson());
        }

        int TIME_OUT = 8000;
        /// <summary>
        /// Runs once per element because it unsubscribes itself. With MeasureLoadedOnly it restarts
        /// the clock so only load time counts. It then disposes, which reports only if all widgets
        /// loaded before the timeout.
        /// </summary>
        public async void OnContentLoaded(object sender, RoutedEventArgs e)
        {
            var element = sender as FrameworkElement;
            element!.Loaded -= OnContentLoaded;
            if (MeasureLoadedOnly)
            {
                Begin();
            }
            ReportOnDispose = await CheckLoadedComplete(element);
            Dispose();
        }
        /// <summary>
        /// Returns true when every Widget's Loaded event fires within TIME_OUT ms, and false on
        /// timeout or error. With no widgets, WhenAll finishes at once and the result is true.
        /// </summary>
        private async Task<bool> CheckLoadedComplete(FrameworkElement parent)
        {
            try
            {
                IEnumerable<Widget> widgets = parent.FindLogicChildren<Widget>();
                List<Task<bool>> tasks = new List<Task<bool>>();
                List<RoutedEventHandler> handlers = new List<RoutedEventHandler>();
                foreach (var element in widgets)
                {
                    TaskCompletionSource<bool> loadTask = new TaskCompletionSource<bool>();
                    RoutedEventHandler? loadHandler = null;
                    loadHandler = (object s, RoutedEventArgs e) =>
                    {
                        element.Loaded -= loadHandler;
                        // The same handler can run twice, once from the event and once from the
                        // timeout cleanup below, so completion is guarded.
                        if (!loadTask.Task.IsCompleted)
                        {
                            loadTask.TrySetResult(true);
                        }
                    };
                    handlers.Add(loadHandler);
                    element.Loaded += loadHandler;

                    tasks.Add(loadTask.Task);
                }

                Task timeoutTask = Task.Delay(TIME_OUT);

                Task<bool[]> allTask = Task.WhenAll(tasks);
                Task completeTask = await Task.WhenAny(timeoutTask, allTask);

                // On timeout, calling each handler unhooks it from its widget so no handler
                // outlives the wait. The null arguments are fine because the handler ignores them.
                if (completeTask.IsCompleted && completeTask == timeoutTask)
                {
                    foreach (var handler in handlers)
                    {
                        handler(null, null);
                    }
                    Logger.Error($"TimeRecord {ModuleName} {PageName} {SubPageName} Loaded Timeout!");
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("TimeRecord CheckLoadedComplete Failed, " + ex.Message);
                return false;
            }
        }
    }
}
