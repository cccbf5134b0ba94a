namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 是不是一字停牌成分股
    /// </summary>
    public interface ILogicSealMember
    {
        /// <summary>
        /// Whether the stock is a logic seal member.
        /// </summary>
        bool isLogicSealMember { get; set; }
    }
}
