/*
 * Times CefSharp browser startup and page loads and reports the results through Web logging calls.
 * StartInitBrowser and EndInitBrowser stamp startup times. Frame-end and load-error events set a
 * shared error flag and log failures on background tasks. When loading stops with no error, the
 * page's navigation performance entries are read through JavaScript and each is reported. Only the
 * first reported entry carries the startup duration, so both init calls should come before that
 * first successful load.
 */
using CefSharp;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.ApmReport;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Sdk.WebIntegration
{
    class CefEventLog
    {


        private bool _isInited;
        private bool _hasInited;
        private long _initStart;
        private long _initEnd;
        
        private long _frameStart;
        private long _frameEnd;

        private bool _loadError;
        private long _loadingStart;
        private long _loadingEnd;

        /// <summary>
        /// Read and cleared under _firstLoadLock because the script continuation runs off the
        /// calling thread.
        /// </summary>
        private bool bFirstLoad = true;
        private readonly object _firstLoadLock = new object();

        public CefEventLog(){ }

        public void StartInitBrowser()
        {
            _initStart = DateTime.Now.Ticks;
        }
        public void EndInitBrowser()
        {
            _initEnd = DateTime.Now.Ticks;
            _isInited = true;
        }
        /// <summary>
        /// Returns the milliseconds between the init stamps once; later calls return 0. For
        /// example, a 2,500,000-tick gap gives 250 ms.
        /// </summary>
        public double GetInitTime()
        {
            double duration;
            if (!_hasInited)
                duration = (new TimeSpan(_initEnd - _initStart)).TotalMilliseconds;
            else
                duration = 0;
            _hasInited = true;
            return duration;
        }

        public void StartLoadFrame(FrameLoadStartEventArgs e) {
            _frameStart = DateTime.Now.Ticks;

        }
        public void EndLoadFrame(FrameLoadEndEventArgs e) {
            _frameEnd = DateTime.Now.Ticks;

            // A code below 100, such as 0, or 400 and above marks the load as failed, so the
            // loading-stopped handler skips success reporting.
            _loadError = e.HttpStatusCode < 100 ||
                            e.HttpStatusCode >= 400;

            // Only 4xx and 5xx codes are logged. Enum.Format gives the HttpStatusCode name, or the
            // number if the code is not defined.
            if (e.HttpStatusCode >= 400 && e.HttpStatusCode < 600)
            {
                Task.Run(() =>
                {
                    var errorText = Enum.Format(typeof(System.Net.HttpStatusCode), e.HttpStatusCode, "G");
                    Web.AddLoadErrorLog(e.Url, e.HttpStatusCode.ToString(), errorText);
                });
            }
        }
        public void HandleLoadingStateChanged(IWebBrowser webBrowser, LoadingStateChangedEventArgs e)
        {
            
            // A new load clears the error flag so an earlier failure does not suppress this load's
            // report.
            if (e.IsLoading)
            {
                _loadError = false;
                _loadingStart = DateTime.Now.Ticks;
                return;
            }
            _loadingEnd = DateTime.Now.Ticks;


            if (_loadError)
                return;

            var url = e.Browser.MainFrame.Url;
            var sourceUrl =webBrowser.Address;

            try
            {
                // If scripting is not available yet, the throw below sends this case to the catch,
                // which records it as an APM widget error.
                if (webBrowser.CanExecuteJavascriptInMainFrame)
                {
                    webBrowser.GetMainFrame().EvaluateScriptAsync(
                        "performance.getEntriesByType('navigation');").ContinueWith(
                            obj =>
                            {
                                if (obj.Result.Success)
                                {
                                    // Any result that is not a list ends the continuation without
                                    // reporting.
                                    var entryInfo = obj.Result.Result as List<dynamic>;
                                    if (entryInfo == null)
                                        return;
                                    //list
                                    for (var j = 0; j < entryInfo.Count; j++)
                                    {
                                        var pageLoad = entryInfo[j];
                                        string pageUrl = pageLoad.name;
                                        double pageLoaded_1 = pageLoad.duration;
                                        double domCompleted_1 = pageLoad.duration;
                                        double pageLoaded_2 = pageLoad.responseEnd;
                                        // Total duration minus responseEnd. For example, 800 − 300
                                        // gives 500 ms, sent as the second duration.
                                        var duration_s = domCompleted_1 - pageLoaded_2;

                                        var entryString = System.Text.Json.JsonSerializer.Serialize(pageLoad);

                                        bool isFirst;
                                        double duration;
                                        // Reading and clearing the flag together under the lock
                                        // lets only one entry claim the startup time.
                                        lock (_firstLoadLock)
                                        {
                                            isFirst = bFirstLoad;
                                            duration = isFirst ?GetInitTime() :0;
                                            bFirstLoad = false;
                                        }
                                        // The casts to long drop the fractional milliseconds.
                                        Web.AddLoadSuccessLog(pageUrl, isFirst, (long)duration, (long)duration_s, (long)pageLoaded_1, entryString);
                                    }

                                }
                            });
                }
                else {
                    throw new Exception("Cannot Execute JavaScript Now");
                }

            }
            catch (Exception ex)
            {
                var statisticInfo = new WidgetStatisticInfo()
                {
                    WidgetName = nameof(CefEventLog),
                    Business = nameof(HandleLoadingStateChanged)
                };
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(statisticInfo, ex);

            }

        }

        /// <summary>
        /// Setting the flag stops the next loading-stopped event from reporting a success for this
        /// failed load.
        /// </summary>
        public void HandleLoadError(LoadErrorEventArgs e) {
            _loadError = true;
            Task.Run(() => {
                var errorCode = (int)(e.ErrorCode);
                Web.AddLoadErrorLog(e.FailedUrl, errorCode.ToString(), e.ErrorText);
            });
           
        }

        /// <summary>
        /// Does nothing with the event.
        /// </summary>
        public void HandleAddressChanged(AddressChangedEventArgs e) { }
    }
}
