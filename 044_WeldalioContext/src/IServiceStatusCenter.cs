/*
 * Login status and events. Login and logout pass the IUserInfo, and market changes pass a string.
 */
using System;

namespace Weldalio.Context
{
    public interface IServiceStatusCenter: IWeldalioInterface
    {
        event Action<IUserInfo> OnLoginSuccessed;
        event Action<IUserInfo> OnLoggedOut;

        /*
        *  动机: 有几个插件需要用到该数据
        *
        *   1. 启动加载不知道具体原因有可能加载比这个功能快，所以有必要添加一个shutdown中间状态
        */
        event Action<string> OnMarketChanged;

        bool IsLoginSuccessed { get; }
    }
}
