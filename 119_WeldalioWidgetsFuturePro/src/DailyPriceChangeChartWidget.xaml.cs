/*
 * Plain data holders with no behaviour beyond storage: column_config pairs a column name with an
 * integer width, and row_item_data carries a time string, numeric trade values and an IsBad flag
 * backed by a field that starts false.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;

namespace Weldalio.Widgets.FuturePro
{
    public class column_config
    {
        public string name { get; set; }
        public int width { get; set; }
    }

    public class row_item_data
    {
        private bool _Isbad = false;
        public string time { get; set; }
        public double latest { get; set; }
        public double volclass { get; set; }
        public double latest_transaction_volume { get; set; }
        public double position_increase { get; set; }
        public double transaction_count { get; set; }
        public bool IsBad { get => _Isbad; set => _Isbad = value; }
        public double QZXCCBHL { get; set; }
        public double QZXCJL { get; set; }        
    }

}
