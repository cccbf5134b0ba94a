using System.Collections.Generic;

namespace Product.B2B
{
	/// <summary>
	/// 待处理插件分组
	/// </summary>
	public class LeftSideBarConfigItem
	{
		/// <summary>
		/// 按鈕Key
		/// </summary>
		public string ButtonKey { get; set; }
		/// <summary>
		/// 按钮Svgkey
		/// </summary>
		public string ButtonSvgKey { get; set; }
		/// <summary>
		/// 页签Key
		/// </summary>
		public string TabHeaderKey { get; set; }

        /// <summary>
        /// 插件包名格式为：插件页/CustomGrid名字
        /// </summary>
	    public string CustomPageName { get; set; }
        /// <summary>
        /// 打开按鈕cbasId
        /// </summary>
        public int BratenorID { get; set; }

	}

    /// <summary>
    /// 此处仅对应LeftProdInfo.json格式
    /// </summary>
    public class LeftSideBarConfig
    {
        /// <summary>
        /// 左侧栏按钮
        /// </summary>
        public List<LeftSideBarConfigItem> Config { get; set; }
    }
}
