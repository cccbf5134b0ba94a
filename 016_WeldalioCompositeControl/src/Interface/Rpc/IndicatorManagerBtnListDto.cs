using System.Collections.Generic;

namespace Weldalio.Interface.Rpc
{
    /// <summary>
    /// The indicator toggle buttons of a chart that opens the indicator window: the keys of its main
    /// chart's and its deputy charts' indicators (an empty entry is a button with none).
    /// </summary>
    public class IndicatorManagerBtnListDto
    {
        public List<string> AllMainToggleBtnList { get; set; } = new List<string>();

        public List<string> AllDeputyToggleBtnList { get; set; } = new List<string>();
    }
}
