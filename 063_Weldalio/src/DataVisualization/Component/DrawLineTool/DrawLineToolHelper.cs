/*
 * Creates one shared drawing-line tool when the class is first touched and relays events between
 * it and the surrounding application. The static constructor builds the instance and the tool,
 * hands the tool to DrawlineToolInit, registers the product name and executable version, then
 * subscribes static handlers to data-push, theme, key-down and console events. Each handler
 * forwards to the matching handler delegate on that tool, or outward for key presses, so every
 * caller reaches the one tool built here. GetDrawLineReplaceUrl maps a key name to a UrlType and
 * returns its URL.
 */
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using System;
using Jalsavan.Sdk;
using Weldalio.Util;
using static Weldalio.Sdk.DrawlineSDKHelper;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class DrawLineToolHelper
    {
        private static DrawLineToolHelper _drawLineToolInit;
        private static DrawLineTool DrawLineTool;
        private static readonly string _productName = "futures-pc";

        /// <summary>
        /// Runs once, before first use: first the init call, then product info, then the
        /// subscriptions. Nothing here unsubscribes, so these handlers stay attached for the life
        /// of the app domain.
        /// </summary>
        static DrawLineToolHelper()
        {
            _drawLineToolInit = new DrawLineToolHelper();
            DrawLineTool = new DrawLineTool();

            DrawlineToolInit.InitDrawLineTool(DrawLineTool);

            DrawlineToolInit.SetProductInfo(_productName, Weldalio.Util.ApplicationHelper.GetExeVersion());
            DrawLineCloudDataPushEvent += RaiseDrawlineDataPush;
            NewThemeColorChangedEvent += RaiseNewThemeColorChanged;
            DrawLineTool.PreviewKeyDownHandler += DrawLineTool_PreviewKeyDownEventHandler;

            Jalsavan.Sdk.ConsoleEvents.ApplyPeriod += ConsoleEvents_ApplyPeriod;
            Jalsavan.Sdk.ConsoleEvents.OpenShareManagerWindowEvent += ConsoleEvents_OpenShareManagerWindowEvent;
            Jalsavan.Sdk.ConsoleEvents.OpenCheckVersionUpdateEvent += ConsoleEvents_OpenCheckVersionUpdateEvent;
        }

        private static void ConsoleEvents_OpenCheckVersionUpdateEvent()
        {
            Weldalio.CompositeControl.AutoCheckVersion.Current.StartHandCheckAsync();
        }

        /// <summary>
        /// Does nothing when no plan-share object is attached, and also when its handler is unset.
        /// </summary>
        private static void ConsoleEvents_ApplyPeriod()
        {
            if (DrawLineTool.DrawLinePlanShare != null)
            {
                DrawLineTool.DrawLinePlanShare.AppliedPeriodChangedHandler?.Invoke();
            }
        }

        private static void ConsoleEvents_OpenShareManagerWindowEvent(string marketId, string stockCode, string period)
        {
            DrawLineTool.DrawLinePlanShare.OpenSherePlanManagerWindowHandler?.Invoke(marketId, stockCode, period);
        }

        public static DrawLineToolHelper GetInstance()
        {
            return _drawLineToolInit;
        }

        public static void RaiseDrawlineDataPush(string drawlineData)
        {
            DrawLineTool.DrawlineDataPushHandler?.Invoke(drawlineData);
        }

        public static void RaiseNewThemeColorChanged()
        {
            DrawLineTool.NewThemeColorChangedHandler?.Invoke();
        }

        /// <summary>
        /// Re-raises the tool's key-down event through DrawLineToolPreviewKeyDownEvent, keeping the
        /// original sender and arguments.
        /// </summary>
        private static void DrawLineTool_PreviewKeyDownEventHandler(object sender, System.Windows.Input.KeyEventArgs e)
        {
            DrawLineToolPreviewKeyDownEvent?.Invoke(sender, e);
        }

        public static string GetDrawLineReplaceUrl(string urlKey, string parameters)
        {
            // Stays at the enum default when no member's name equals urlKey exactly
            // (case-sensitive), and that default then yields an empty string.
            UrlType urlType = default(UrlType);
            foreach (UrlType url in Enum.GetValues(typeof(UrlType)))
            {
                if (url.ToString() == urlKey)
                {
                    urlType = url;
                    break;
                }
            }

            if (urlType == default(UrlType))
            {
                return string.Empty;
            }
            var returnUrl= HttpManager.GetReplaceUrl(urlType);
            // For "base?a=1" with parameters "b=2" the result is "base?b=2". A URL without '?', or
            // empty parameters, is returned unchanged.
            if (returnUrl.Contains("?") && !string.IsNullOrEmpty(parameters))
            {
                returnUrl = returnUrl.Split('?')[0] + "?" + parameters;
            }
            return returnUrl;
        }
    }
}
