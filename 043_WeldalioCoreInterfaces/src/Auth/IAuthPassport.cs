using System.Collections.Generic;
using System.Xml.Linq;

namespace Weldalio.Core.Interfaces.Auth
{
    /// <summary>
    /// Parsed passport: expiry, permissions and delayed-market rights, with XML export and import.
    /// </summary>
    public interface IAuthPassport
    {
        /// <summary>
        /// 判断是否已经过期
        /// 判断 Expires 是否已经超时 
        /// 判断 ProductCode 是否为线上 
        /// 判断 DelayMarket 是否匹配
        /// </summary>
        bool IsExpired { get; }

        /// <summary>
        /// passport是否已经失效
        /// </summary>
        bool IsBad { get; }

        /// <summary>
        /// 错误代码, 如果为 0 代表通过本地鉴权
        /// </summary>
        int ErrorCode { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        string ErrorMessage { get; set; }

        /// <summary>
        /// passport 参数内容
        /// </summary>
        string PassportValueString { get; set; }

        /// <summary>
        /// value字符串是否需要修复
        /// </summary>
        bool NeedFixPassportValueString { get; set; }

        /// <summary>
        /// 解决后的passport内容
        /// </summary>
        string FixedPassportValueString { get; }

        /// <summary>
        /// 生成64
        /// </summary>
        string MakePassport64Value();

        /// <summary>
        /// passport 解析出的所有参数
        /// </summary>
        Dictionary<string, string> PassportValueDictionary { get; }

        /// <summary>
        /// 上传签名 
        /// </summary>
        string Signature { get; set; }


        /// <summary>
        /// 是否有某个权限
        /// </summary>
        bool HasPermission(int PermissionID, int SubFunctionID);

        /// <summary>
        /// 含有的全部有效子函数 SubFunctionID
        /// key: PermissionID     value: SubFunctionID
        /// </summary>
        Dictionary<string, string> SidDictionary { get; }

        /// <summary>
        /// 可查看延时行情市场名单
        /// </summary>
        List<string> DelayMarketList { get; }

        /// <summary>
        /// 导出配置数据
        /// </summary>
        XElement ExportConfig();

        /// <summary>
        /// 导入配置数据
        /// </summary>
        void ImportConfig(XElement xe);

    }
}
