namespace Weldalio.Sdk
{
    /// <summary>
    /// 点击事件
    /// </summary>
    public delegate void DiyClickEventHandler(object sender, bool IsAdd);
}
