/*
 * Widget contracts cover configuration, an activation lifecycle, data-feed control, and a style
 * marking a widget as normal or child.
 */
namespace Battlefield.Engine
{
    /// <summary>
    /// TagName also supplies the tab header when WidgetTabItem imports a widget.
    /// </summary>
    public interface IWidget : Battlefield.Core.IConfigurable, IActivatable
    {
        string ScriptSymbolName { get; set; }

        string TagName { get; set; }
    }

    public interface IActivatable
    {
        void Activate();
        void Deactive();
        void Reactivate();
    }

    public interface IWidgetRequest
    {
        void StartDataFeed();
        void StopDataFeed();
        void RestartDataFeed();
    }

    public interface IWidgetUI
    {
        WidgetStyleType WidgetStyle { get; set; }

    }
    public enum WidgetStyleType
    {
        Normal,
        ChildWidget
    }

    enum ChildStatus
    {
        Content,
        DoubleColumns,
        DoubleRows,
    }

}
