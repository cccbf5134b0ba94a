namespace Weldalio.Context
{
    /// <summary>
    /// 指数板块：系统预定义的板块及其证券分组
    /// </summary>
    public interface IJalsavanIndexManager : ISystemBlock, IWeldalioInterface
    {
    }
}
