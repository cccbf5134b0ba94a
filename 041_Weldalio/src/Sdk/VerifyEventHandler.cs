namespace Weldalio.Sdk
{
    /// <summary>
    /// 校验
    /// </summary>
    public delegate void VerifyEventHandler(object sender, bool success);
}
