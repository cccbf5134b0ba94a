namespace Weldalio.Context.Tools
{
    /// <summary>
    /// 对象帮助
    /// </summary>
    public interface IObjectHelper : IWeldalioInterface
    {
        /// <summary>
        /// 对象深拷贝
        /// </summary>
        T DeepCopy<T>(T source);

        /// <summary>
        /// 对象浅拷贝
        /// </summary>
        T ShallowCopy<T>(T original);
    }
}
