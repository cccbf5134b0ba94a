/*
 * Contract for types whose properties can be exported to an XElement and imported back from one.
 */
using System.Xml.Linq;

namespace Weldalio.Core.Interfaces
{
    /// <summary>
    /// 约定自身属性可以简单Xml导入导出
    /// </summary>    
    public interface IConfigable
    {
        XElement ExportConfig();

        void ImportConfig(XElement xe);       

    }
}
