using System;
using System.Data;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace Product.B2B
{
    /// <summary>
    /// The cleared stocks' review (清仓股票回顾) of the signed-in account: the order client is asked for the stocks
    /// cleared between two days (<see cref="TradeCommandsB2B.RequestClearanceStockReivew"/> through
    /// <see cref="XDRequestManager"/>), and its reply's rows (the <c>item</c>s of its <c>data</c>, each child a column)
    /// become a table.
    /// </summary>
    public static class ClearanceStockReview
    {
        /// <summary>The days go as yyyyMMdd.</summary>
        public const string DayFormat = "yyyyMMdd";

        /// <summary>The rows of the reply; null when no reply came in time.</summary>
        public static async Task<DataTable> QueryAsync(DateTime begin, DateTime end)
        {
            var request = new ClearanceStockReviewRequest { BeginDate = begin.ToString(DayFormat), EndDate = end.ToString(DayFormat) };
            XmlNode data = await XDRequestManager.Instance.RequestXml(request);
            return data == null ? null : ToTable(data);
        }

        /// <summary>One row per <c>item</c>; the columns in the order their names first come.</summary>
        public static DataTable ToTable(XmlNode data)
        {
            var table = new DataTable();
            foreach (XmlNode item in data.SelectNodes("item"))
            {
                DataRow row = table.NewRow();
                foreach (XmlNode cell in item.ChildNodes)
                {
                    if (cell.NodeType != XmlNodeType.Element)
                        continue;
                    if (!table.Columns.Contains(cell.Name))
                    {
                        table.Columns.Add(cell.Name);
                    }
                    row[cell.Name] = cell.InnerText;
                }
                table.Rows.Add(row);
            }
            return table;
        }
    }

    /// <summary>The review's request: the query id, then the first and last day.</summary>
    [XmlRoot("request")]
    public class ClearanceStockReviewRequest : XDRequest
    {
        [XmlElement("begin_date")]
        public string BeginDate { get; set; }

        [XmlElement("end_date")]
        public string EndDate { get; set; }
    }
}
