/*
 * Data shapes for a basis price reply: an error code and message, plus a result holding a list of
 * dated rows (spot and contract price, spot discount, basis, increase percent, datum place) and a
 * minimum price change kept as text.
 */
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;

namespace Weldalio.Widgets
{
    class BasisResponse
    {
        public string ErrorCode { get; set; }
        public string ErrorMsg { get; set; }
        public BasisResponseResult Result { get; set; }
    }
    class BasisResponseResult
    {
        public List<BasisItemData> Data { get; set; }
        public string MinChangePrice { get; set; }
    }
    public class BasisItemData
    {
        public string Date { get; set; }
        public double SpotPrice { get; set; }
        public double ContractPrice { get; set; }
        public double SpotDiscount { get; set; }
        public double Basis { get; set; }
        public double IncreasePercent { get; set; }
        public string DatumPlace { get; set; }
    }

}
