namespace Weldalio.Sdk
{
    /// <summary>
    /// Sign-in method. Default means the ordinary account login with no third party.
    /// </summary>
    public enum ThirdLoginType
    {
        Default = 0,
        QQ = 1,
        WeiRentetia = 2,
        WeiBo = 3,
        ScanCode = 4,
        SMS = 5,
    }
}
