namespace Weldalio.Sdk.ModuleModel
{/// <summary>
 ///提示放弃修改接口
 /// </summary>
    public interface IChangeCodeNotify
    {
        /// <summary>
        /// Raised to pass security info to the parent window.
        /// </summary>
        event SendSecurityInfoMessage SendProcessMessage;////side传值给父窗体
    }
}
