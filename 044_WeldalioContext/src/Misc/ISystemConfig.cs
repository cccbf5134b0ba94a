namespace Weldalio.Context.Misc
{
    /// <summary>
    /// System settings, with an event raised after they are applied.
    /// </summary>
    public interface ISystemConfig : IWeldalioInterface
    {
        /// <summary>
        /// 基本设置
        /// </summary>
        IBaseSet BaseSet { get; }

        /// <summary>
        /// 列表操作
        /// </summary>
        IListOperation ListOperation { get; }

        /// <summary>
        /// 系统设置完成
        /// </summary>
        event System.Action SystemConfigApplied;
    }
}
