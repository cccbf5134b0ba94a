namespace Weldalio.DrawLineLib.Interfaces
{
    /// <summary>
    /// 画线工具栏控件
    /// </summary>
    public interface IDrawlineControl
    {
        void UnCheckZiZhuButton(string exceptBtnName = "");
    }
}
