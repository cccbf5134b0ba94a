namespace Weldalio.Sdk.Warn;

/**
  * @brief 条件预警相关的枚举
  */
public enum WarnCondType
{
    /// @brief 高于设置
    GJSZ = 0,
    /// @brief 低于设置
    GJXD,
    /// @brief 日涨幅条件
    RZF,
    /// @brief 日跌幅条件
    RDF,
    /// @brief 快速涨幅条件
    KSZF,
    /// @brief 快速跌幅条件
    KSDF,
    /// @brief 自选股公告
    ZXGG,
    /// @brief 指标预警
    Indicator,
    /// @brief 空对象
    ErrorNull,
    /// @brief 极好价机预警
    JHJJYJ,
    /// @brief 关键设置价格错误
    GJSZErrorfalse,
    /// @brief 关键价格下跌失败
    GJXDErrorfalse,
    /// @brief 日涨幅价格错误
    RZFErrorfalse,
    /// @brief 日跌幅价格错误
    RDFErrorfalse,
    /// @brief 快速涨跌价格错误
    KSErrorfalse,
    /// @brief 0错误标
    ZeroError,    
    //@brief 非正常条件
    UnNormal,
    /// No condition chosen (the stock warn views' empty state).
    None,
    /// Keep warning each time the condition holds (the continuous-watch mode's entry).
    IsAlways,
};

    /// <summary>
    /// Deleted takes 2 implicitly, after Close = 1.
    /// </summary>
    public enum WarnStatus
    {
        /// @brief 开启
        Open = 0,
        /// @brief 关闭
        Close = 1,
        /// @brief 删除
        Deleted   
    };

    /// <summary>
    /// Implicit values continue from 0: Always = 3, UnNormal = 4.
    /// </summary>
    public enum WarnMode
    {
        /// @brief 消息提醒
        MessageTip = 0,
        /// @brief 语音提醒
        Voice,
        /// @brief 语音加手机通知提醒
        Phone,
        /// @brief 一直提醒，条件预警本省不支持该模式，为了控制本地数据库
        Always,
        /// @brief 非正常选项不应该使用
        UnNormal,
    };

    /// <summary>
    /// NoLimit takes 3 implicitly.
    /// </summary>
    public enum WarnFrequency
    {
        /// @brief 单次且删除
        OnceAndDelete = 0,
        /// @brief 单次且关闭
        OnceAndClose,
        /// @brief 每天一次
        OncePerDay,
        /// @brief 条件预警不支持该模式，为了控制本地数据库
        NoLimit
    };

    /// @brief 预警操作类型
    public enum WarnOperationType
    {
        /// @brief md5为空则表示，按类型全部开启
        ON = 0,
        /// @brief md5为空则表示，按类型全部暂停
        OFF,
        /// @brief md5为空则表示，按照类型全部删除
        DELETE,
        /// @brief 增加
        ADD,
        /// @brief 修改
        UPDATE
    };

    /// @brief 查询消息类型
    public enum WarnType
    {
        /// @brief 查询本地策略消息
        Local = 0,
        /// @brief 查询云端策略消息
        Cloud,
        /// @brief 本地+云端
        All
    };


    /// <summary>
    /// Values follow order, Able = 0 to None = 3.
    /// </summary>
    public enum ImageType
    {
        /// @brief 可用
        Able,
        /// @brief 不可用
        DisAble,
        /// @brief 动画帧
        Flashing,
        /// @brief 没有图片
        None,
    };
