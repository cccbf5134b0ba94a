using System.Collections.Generic;
using Security = Weldalio.Core.Security;

namespace Weldalio.Context
{
    /// <summary>
    /// 获取个股的相关标的的接口
    /// 该接口封装站位符的功能，传入一个指数证券，官网开发者传入的默认值
    /// 例如，传入国债指数，将返回国债现货、国债连续、国债连二、国债连三、国债连四的标的
    /// </summary>
    public interface IRelatedSecurityManager : IWeldalioInterface
    {
        /// <summary>
        /// 获取相关指数
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        IEnumerable<Security> GetRelatedSecurity(Security security);
    }
}
