namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A futures DIY grid that switches between watch lists of several kinds (the futures and stock
    /// favourites, the custom arbitrage combinations). No caller asks it for a member.
    /// </summary>
    public interface IDiySecurityGridListType
    {
    }
}
