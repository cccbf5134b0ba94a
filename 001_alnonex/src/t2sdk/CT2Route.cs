using alnonex.t2sdk.impl;

namespace alnonex.t2sdk
{
    /// <summary>
    /// 路由信息
    /// </summary>
    public class CT2SubRouteInfo
    {
        /// <summary>
        /// 系统编号
        /// </summary>
        public int iSystemNo;

        /// <summary>
        /// 子系统编号
        /// </summary>
        public int  iSubSystemNo;

        /// <summary>
        /// 营业部号
        /// </summary>
        public string szBranchNo;

        /// <summary>
        /// 公司号
        /// </summary>
        public string szCompanyNo;

        /// <summary>
        /// ospf路由策略, 采用何种策略进行路由
        /// </summary>
        public string szOspfName;
    }

    /// <summary>
    /// 路由信息
    /// </summary>
    public class CT2RouteInfo
    {

        /// <summary>
        /// ospf路由策略, 采用何种策略进行路由
        /// </summary>
        public string ospfName;

        /// <summary>
        /// 邻居插件名称, 指定发往哪个邻居, 应该动态绑定到特定邻居
        /// </summary>
        public string nbrName;

        /// <summary>
        /// 总线SOA服务名称, 指定发往哪个应用, 绑定到特定插件实例
        /// </summary>
        public string svrName;

        /// <summary>
        /// 插件名称, 指定发往哪个插件, 由总线主进程去分发
        /// </summary>
        public string pluginID;

        /// <summary>
        /// 连接编号, 指定发往哪个连接, 由插件去分发
        /// </summary>
        public int connectID;

        /// <summary>
        /// 成员编号, 指定发往哪个连接组内的哪个具体连接
        /// </summary>
        public int memberNO;

    }

    /// <summary>
    /// 请求数据
    /// </summary>
    public class CT2RequestData
    {
        /// <summary>
        /// 流水号(文件下载专用)
        /// </summary>
        public int sequeceNo;

        /// <summary>
        /// 文件下载类型(文件下载专用)
        /// </summary>
        public int issueType;

        /// <summary>
        /// 关键字(文件下载专用)
        /// </summary>
        public unsafe void* lpKeyInfo;

        /// <summary>
        /// 关键字长度(文件下载专用)
        /// </summary>
        public int keyInfoLen;

        /// <summary>
        /// 文件头(文件下载专用)
        /// </summary>
        public unsafe void* lpFileHead;

        /// <summary>
        /// 文件头长度(文件下载专用)
        /// </summary>
        public int fileHeadLen;





        // 路由信息
        public readonly CT2RouteInfo routeInfo = new CT2RouteInfo();

        /// <summary>
        /// 包类型
        /// </summary>
        public int packetType;

        /// <summary>
        /// Plain public field with no range check. Like every field in this class, it is set
        /// directly by callers, and routeInfo is readonly only as a reference: its members can
        /// still be changed. Each lp pointer above must be paired with its matching length field,
        /// keyInfoLen or fileHeadLen.
        /// </summary>
        public int iSubSystemNo;
    }
}
