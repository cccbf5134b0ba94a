using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// What the host hands to the line-drawing tool module (Weldalio.DrawLineTool.dll) through
    /// IDrawLineToolInit.InitDrawLineTool: its sub-services, chart settings, theme, dialogs, tips and
    /// error reporting. The handlers are set by the module and raised by the host.
    /// </summary>
    public interface IDrawLineTool
    {
        delegate void PreviewKeyDown(object sender, KeyEventArgs e);

        delegate void DrawLineDataPush(string drawlineData);

        string RiseBrushKey { get; set; }
        string FallBrushKey { get; set; }
        string UserName { get; set; }
        bool IsDarkThemeColor { get; set; }

        ILogger Logger { get; }
        IBratenorController BratenorController { get; }
        ITradeDataProvider TradeDataProvider { get; }
        IDrawLinePlanShare DrawLinePlanShare { get; }
        IDrawLineHttpHelper DrawLineHttpHelper { get; }

        Action NewThemeColorChangedHandler { get; set; }
        PreviewKeyDown PreviewKeyDownHandler { get; set; }
        DrawLineDataPush DrawlineDataPushHandler { get; set; }

        Task<string> GetCookie();
        DateTime GetCurrentTime();
        string GetFirstPinYinSpell(string text);
        bool GetCrossPeriodLineVisible(int periodId);
        bool GetKLineAxisOverTurn();
        bool ShowNotifyBox(string content, string okContent, string cancelContent, Window ownerWindow);
        void ShowTipOnElement(string content, UIElement ui, PlacementMode mode);
        void ShowTipOnMainWindow(string tipMessage);
        void UploadErrorInfo(string bussiness, string subname, Exception exception, string logMessage);
    }
}
