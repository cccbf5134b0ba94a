using GalvoLin.Abstractions;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace Weldalio.Sdk
{
    /// <summary>
    /// MCP绘图线接口
    /// </summary>
    public interface IMcpDrawLine
    {
        /// <summary>
        /// 新增本地绘图线
        /// </summary>
        /// <param name="drawingType">绘图线类型</param>
        /// <param name="drawInfo">绘图线配置信息</param>
        /// <returns>新增的绘图线描述信息</returns>
        Task<JObject> AddDrawLineAsync(string drawingType, JObject drawInfo);

        /// <summary>
        /// 从当前证券的所有图表中移除指定绘图线
        /// </summary>
        /// <param name="name">绘图线名称</param>
        /// <param name="uuid">绘图线UUID</param>
        /// <returns>是否移除成功</returns>
        bool RemoveDrawLine(string name, string uuid);
    }
}
