namespace Weldalio.UI
{
    /// <summary>
    /// 字体大小修改事件处理委托
    /// </summary>
    /// <param name="fontsize"></param>
    public delegate void FontSizeChangedEventHandler(double fontsize);
}
