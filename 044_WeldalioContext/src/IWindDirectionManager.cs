namespace Weldalio.Context
{
    /// <summary>
    /// 风向标板块：系统预定义的板块及其证券分组
    /// </summary>
    public interface IWindDirectionManager : ISystemBlock, IWeldalioInterface
    {
    }
}
