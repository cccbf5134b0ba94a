/*
 * Holds two small value types that describe entries. IndexTagInfo pairs a TitlePageType with a
 * key, a display name and an optional click handler. ExpandTradeInfo bundles a trade type with its
 * resource names and module details. Both are plain field bags filled only by their constructors.
 */
using System.Windows;

namespace Product.B2B
{
    
    public struct IndexTagInfo
    {
        /// <summary>
        /// 类型
        /// </summary>
        public TitlePageType type;
        public string key;
        public string name;
        public RoutedEventHandler click;
        /// <summary>构造一个轮播图标签</summary>
        public IndexTagInfo(TitlePageType type)
        {
            // This overload only builds RotateLine entries and throws for any other type, so
            // callers wanting a text tag must use one of the overloads that take strings.
            if (type != TitlePageType.RotateLine)
            {
                throw new System.Exception("Param error");
            }
            this.type = TitlePageType.RotateLine;
            // Every field is assigned because a struct constructor must set all fields; key and
            // name get empty strings rather than null.
            key = "";
            name = "";
            click = null;
        }
        /// <summary>构造一个任意类型的文字标签</summary>
        /// <param name="name">标签名</param>
        public IndexTagInfo(string name, string key)
        {
            // The type is fixed to Tag and no handler is attached; the parameters here come in the
            // order name then key, the reverse of the four-argument overload.
            this.type = TitlePageType.Tag;
            this.key = key;
            this.name = name;
            this.click = null;
        }
        /// <summary>构造一个任意类型的文字标签</summary>
        /// <param name="name">标签名</param>
        public IndexTagInfo(TitlePageType type, string key, string name, RoutedEventHandler handler)
        {
            // Nothing is checked here, so any TitlePageType, RotateLine included, can be paired
            // with any key, name and handler.
            this.type = type;
            this.key = key;
            this.name = name;
            this.click = handler;
        }
    }
    /// <summary>拓展交易入口</summary>
    public struct ExpandTradeInfo
    {
        /// <summary>拓展交易类型</summary>
        public ExpandTradeType type;
        /// <summary>模块名或进程名</summary>
        public string exeName;
        /// <summary>类型对应的资源名</summary>
        public string resourceKey;
        /// <summary>模块路径</summary>
        public string modulePath;
        /// <summary>预留字段</summary>
        public string strParam;
        /// <summary>当功能不可使用时对应的提示</summary>
        public string tipsResourceKey;

        /// <summary>构造拓展交易入口</summary>
        /// <param name="type">类型</param>
        /// <param name="resourceKey">类型对应的资源名</param>
        /// <param name="exeName">模块名或进程名</param>
        /// <param name="modulePath">模块路径</param>
        /// <param name="strParam">预留字段</param>
        /// <param name="tipsResourceKey">当功能不可使用时对应的提示</param>
        public ExpandTradeInfo(ExpandTradeType type, string resourceKey, string exeName, string modulePath = null, string strParam = null, string tipsResourceKey = null)
        {
            // Optional arguments the caller leaves out arrive as null, so modulePath, strParam and
            // tipsResourceKey may each be null.
            this.type = type;
            this.resourceKey = resourceKey;
            this.exeName = exeName;
            this.modulePath = modulePath;
            this.strParam = strParam;
            this.tipsResourceKey = tipsResourceKey;
        }
    }
}
