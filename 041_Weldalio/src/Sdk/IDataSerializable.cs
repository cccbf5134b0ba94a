/*
 * Contract for exporting default or current data as XElement and importing it back.
 */
using System.Xml.Linq;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 序列化接口
    /// </summary>
    interface IDataSerializable
    {
        XElement ExportDefaultData();
        XElement ExportData();

        void ImportData(XElement xe);
    }
}
