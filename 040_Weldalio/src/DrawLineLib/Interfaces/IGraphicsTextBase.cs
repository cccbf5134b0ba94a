namespace Weldalio.DrawLineLib.Interfaces
{
    /// <summary>
    /// 带文字的画线（文字、标注、箭头标记），其字体与文字画刷随画线保存
    /// </summary>
    public interface IGraphicsTextBase
    {
    }
}
