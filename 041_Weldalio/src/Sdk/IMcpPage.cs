using Weldalio.Core;
using Weldalio.Sdk.MCP.ToosEngine.Tools;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Sdk
{
    /// <summary>
    /// MCP页面接口
    /// </summary>
    public interface IMcpPage
    {
        /// <summary>
        /// 打开贸易页面
        /// </summary>
        /// <param name="primaryNavName">一级导航名称（例如 行业板块、自选股）</param>
        /// <param name="secondaryNavName">二级导航名称（例如 沪深行业 ,港股；无则空）</param>
        /// <param name="securityString">证券编码（如SH.123456）</param>
        /// <param name="periodString">周期参数</param>
        /// <param name="extraParams">额外文本参数（支持的参数由目标页面自行定义）</param>
        /// <returns>任务</returns>
        Task<bool> OpenPageAsync(string primaryNavName, string secondaryNavName, string securityString, string periodString, JObject extraParams = null);

        /// <summary>
        /// 页面搜索（MCP重载）
        /// </summary>
        /// <param name="queryKeyWords">查询页面/App/组件关键字列表</param>
        /// <param name="isSearchAll">是否搜索全部页面；true还会搜全部App入口和组件入口。</param>
        /// <returns>匹配结果列表</returns>
        List<SearchInformationTool.SearchResultItem> SearchPages(List<string> queryKeyWords, bool isSearchAll);

        /// <summary>
        /// MCP页面审计信息获取
        /// </summary>
        /// <param name="options">MCP页面/组件查询选项</param>
        /// <returns>MCP响应数据</returns>
        JObject InspectPage(InspectPageOptions options);

        /// <summary>
        /// MCP页面布局修改
        /// </summary>
        /// <param name="action">操作码</param>
        /// <param name="data">操作数据域</param>
        /// <returns>MCP响应数据</returns>
        Task<JObject> ExecuteUIActionAsync(string action, JObject data);
    }
}
