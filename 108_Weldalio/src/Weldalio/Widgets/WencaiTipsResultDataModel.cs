using System.Collections.ObjectModel;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The reply of the wencai input tips request (FloatingSearchBox asks it for the word being typed);
    /// the box also binds its suggestion list to it.
    /// </summary>
    public class WencaiTipsResultDataModel
    {
        /// <summary>The suggested phrases, in the server's order.</summary>
        public ObservableCollection<string> ResultCollection { get; set; }
    }
}
