using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    /// <summary>
    /// 代码状态携带节点 （用于代码交易状态数据定制化）
    /// </summary>
    public interface ICodeStatusInfosHolder
    {
        /// <summary>
        /// “代码交易状态信息”列表
        /// </summary>
        IList<ICodeStatusInfo> CodeStatusList { get; }
    }
}
