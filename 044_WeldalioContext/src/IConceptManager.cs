namespace Weldalio.Context
{
    /// <summary>
    /// 概念板块：系统预定义的板块及其证券分组
    /// </summary>
    public interface IConceptManager : ISystemBlock, IWeldalioInterface
    {
    }
}
