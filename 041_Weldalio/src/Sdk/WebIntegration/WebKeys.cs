namespace Weldalio.Sdk
{
    /// <summary>The web windows that <see cref="WebWindowControl"/> keeps, one a key.</summary>
    public enum WebKeys
    {
        News,
        WeituoDetails,
        CMEPermission,
        IndicatorCombination,
        CircleArticle,
        BindPhone,
        BandingPhone,
        AccountState,
        Lgt,
        Common
    }
}
