namespace Weldalio.Sdk
{
    /// <summary>
    /// Selects which function panel is shown.
    /// </summary>
    public enum funcType
    {
        ChouMa = 0,
        HuoYanShan = 1,
        HuoYueDu = 2,
    }
}
