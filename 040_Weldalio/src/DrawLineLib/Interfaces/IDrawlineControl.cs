namespace Weldalio.DrawLineLib.Interfaces
{
    /// <summary>
    /// 画线工具栏控件
    /// </summary>
    public interface IDrawlineControl
    {
        bool IsEndDrawAction { get; set; }
        void ReLoadLineBtnGroup(System.Collections.Generic.List<string> linesKey);
        void UnCheckZiZhuButton(string exceptBtnName = "");
    }
}
