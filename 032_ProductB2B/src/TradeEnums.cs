/*
 * Enumerations for trading settings: import block kinds, login-other-account mode, server scheme,
 * title page kind, trade direction, trade routing server, verification method and business
 * category. Several are backed by character codes, so casting one to int gives the character's
 * code rather than its digit. This matters when turning them into text or back from text.
 */
using System;

namespace Product.B2B
{
    /// <summary>
    /// 导入板块类型
    /// </summary>
    [Serializable]
    public enum ImportBlockType
    {
        Invalid = 0,
        SelfBlock = 1,
        StrategyBlock = 2
    }

    /// <summary>
    /// 登录其他账号方式
    /// </summary>
    public enum LoginOtherAccount
    {
        /// <summary>
        /// The values are character codes. None is a space, so (int)None is 32. (int)Only is 48,
        /// not 0, and (char)Auto gives '1'.
        /// </summary>
        None = ' ',
        Only = '0',
        Auto = '1'
    }

    /// <summary>
    /// 服务器类型
    /// </summary>
    public enum ServerType
    {
        None = 0,
        Http = 1,
        Https = 2
    }

    /// <summary>
    /// 标题页类型
    /// </summary>
    public enum TitlePageType
    {
        Tag = 0,
        Bind = 1,
        Expand = 2,
        RotateLine = 3
    }

    /// <summary>
    /// 买卖方向
    /// </summary>
    public enum TradeDirection
    {
        None = 0,
        Sale = 1,
        Buy = 2
    }

    /// <summary>
    /// 交易路由类型
    /// </summary>
    public enum TradeRoutingTypes
    {
        /// <summary>
        /// UnKnow is -1 and sits outside the run of servers, which runs 0 to 13 with no gaps.
        /// </summary>
        UnKnow = -1,
        WT_SERVER = 0,
        XY_SERVER = 1,
        VIP_SH_SERVER = 2,
        VIP_SZ_SERVER = 3,
        SZJS_SERVER = 4,
        SHJS_SERVER = 5,
        SZXYJS_SERVER = 6,
        SHXYJS_SERVER = 7,
        SZDDWTVIP_SERVER = 8,
        SHDDWTVIP_SERVER = 9,
        SZDDCLWTVIP_SERVER = 10,
        SHDDCLWTVIP_SERVER = 11,
        WT_ROUTER_SERVER = 12,
        XY_ROUTER_SERVER = 13
    }

    /// <summary>
    /// 验证方式
    /// </summary>
    public enum VerifyType
    {
        /// <summary>
        /// These are character codes too. SSLEncryption is the letter 'F' (70), and the digits are
        /// not in declaration order.
        /// </summary>
        UKey = '5',
        LocalAuthCode = '6',
        DynamicToken = '1',
        Communication = '0',
        SSLEncryption = 'F'
    }

    /// <summary>
    /// 业务类别
    /// </summary>
    public enum YWLBTypes
    {
        Putong = '0',
        Xinyong = '1',
        Qiquan = '9',
        Speed = '8',
        CreditSpeed = '4',
        ShenZhen = '6'
    }
}
