namespace Weldalio.Sdk.Misc
{
    /// <summary>
    /// Cloud chart type.
    /// </summary>
    public enum CloudType
    {
        Normal,

        HuoYanShan,

        HuoYueDu
    }
}
