namespace Weldalio.Context
{
    /// <summary>
    /// 地域板块：系统预定义的板块及其证券分组
    /// </summary>
    public interface IRegionIndexManager : ISystemBlock, IWeldalioInterface
    {
    }
}
