namespace Weldalio.Table
{
    /// <summary>
    /// The work a business hands to its page (the block-same page's rise percentages,
    /// 108 BlockSameFunction); the business only holds it, so no member is called through it.
    /// </summary>
    public interface ICommonStrategyFunction
    {
    }
}
