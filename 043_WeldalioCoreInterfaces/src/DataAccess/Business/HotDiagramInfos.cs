/*
 * Describes the hot-diagram query: a sort order, a diagram type and a culture go out, and a
 * read-only list of block entries comes back, each carrying a block id and name, a code and
 * market, and a table of doubles keyed by int.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    #region 请求参数
    /// <summary>
    /// IndustryGisLevel is 0, so a DiagramType left unset is IndustryGisLevel.
    /// </summary>
    public enum DiagramType
    {
        IndustryGisLevel,
        ConCept,//概念
    }

    public interface IQueryHotDiagramParameters
    {
        SortOrder SortOrder { get; set; }//有 asc 和 desc 两种取值，计算顺序和逆序
        DiagramType DiagramType { get; set; }//目标行情类型
        System.Globalization.CultureInfo CultureInfo { get; set; }//语言
    }
    #endregion 请求参数

    #region 响应数据
    public interface IHotDiagramInfo
    {
        public string BlockId { get; }
        public string BlockName { get; }
        public string Code { get; }
        public string Market { get; }
        public Dictionary<int, double> Values { get; }
    }

    public interface IQueryHotDiagramResponse
    {
        public System.Collections.Generic.IReadOnlyList<IHotDiagramInfo> Infos { get; }
    }
    #endregion 响应数据
}
