using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// One index of the bottom quote bar, as the bar's settings files (NewIndexConfig.xml, the
    /// old IndexConfig.xml) hold it: its name, market and code, whether it is one of the system's
    /// items (Default, -1 for an index the user added) and its place on the bar (Index,
    /// StatusXmlManager.UnSelectedIndex when it is not shown). The status bar's settings board shows it in drag tags.
    /// </summary>
    public class QuoteBarDataModel : Weldalio.UI.Controls.IDragDataModel
    {
        public string Name { get; set; }

        public string FullName { get; set; }

        public string Market { get; set; }

        public string Code { get; set; }

        public int Default { get; set; }

        public int Index { get; set; }

        public QuoteBarDataModel Clone()
        {
            return (QuoteBarDataModel)MemberwiseClone();
        }

        object System.ICloneable.Clone() => Clone();
    }

    public static class QuoteBarDataModelExtension
    {
        /// <summary>
        /// A copy of the list with a copy of each item, so edits of one list leave the other as it was.
        /// </summary>
        public static List<QuoteBarDataModel> Clone(this List<QuoteBarDataModel> models)
        {
            return models.Select(model => model.Clone()).ToList();
        }
    }
}
