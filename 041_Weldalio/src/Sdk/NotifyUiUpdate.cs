namespace Weldalio.Sdk
{
    /// <summary>
    /// 通知UI更新
    /// </summary>
    public delegate void NotifyUiUpdate(object sender, NotifyUiArgs e);
}
