using System.Collections.Generic;

namespace Product.B2B
{
    /// <summary>
    /// 紫牛财经数据项
    /// </summary>
    public class CurrnecyNewsItem
    {
        /// <summary>
        /// 发布时间
        /// </summary>
        public string time { get; set; }

        /// <summary>
        /// id
        /// </summary>
        public string itemId { get; set; }

        /// <summary>
        /// 0-电报快讯; 1-滚动资讯
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 短讯
        /// </summary>
        public string isAbstract { get; set; }

        /// <summary>
        /// 网页中条目的内容
        /// </summary>
        public List<string> contentUrl { get; set; }

        /// <summary>
        /// 详情链接
        /// </summary>
        public string detailUrl { get; set; }

        /// <summary>
        /// 资讯来源列表
        /// </summary>
        public List<string> sourceUrls { get; set; }

        /// <summary>
        ///  来源
        /// </summary>
        public string source { get; set; }

        /// <summary>
        /// 资讯涉及股票
        /// </summary>
        public List<MiddleServerStockInfo> stockInfo { get; set; }

        /// <summary>
        /// 资讯分类名称列表
        /// </summary>
        public List<MiddleServerTagInfo> tagInfo { get; set; }

        /// <summary>
        /// 版权
        /// </summary>
        public string copyright { get; set; }

        /// <summary>
        /// 是否自动导入, 1表示是
        /// </summary>
        public string isImport { get; set; }

        /// <summary>
        /// 图片链接地址, 资讯详情中的图片列表
        /// </summary>
        public List<string> picUrl { get; set; }

        /// <summary>
        /// 作者
        /// </summary>
        public string avatar { get; set; }

        /// <summary>
        /// article推送时间
        /// </summary>
        public string rtime { get; set; }

        /// <summary>
        ///  article属性
        /// </summary>
        public string nature { get; set; }

        /// <summary>
        /// article相关域列表
        /// </summary>
        public List<string> field { get; set; }

        /// <summary>
        /// article相关概念列表
        /// </summary>
        public List<string> concept { get; set; }

        /// <summary>
        /// tag分类
        /// </summary>
        public string lbstags { get; set; }

        /// <summary>
        /// 资讯分类
        /// </summary>
        public string classes { get; set; }
    }
}
