using System.Collections.Generic;
using System.Windows.Controls;
using Weldalio.Core;

namespace Weldalio.Widgets
{
    /// <summary>
    /// One industry chain diagram of the futures product chains widget: it draws its boxes and
    /// links on the widget's canvas, then fills the boxes with the quotes of their securities.
    /// </summary>
    public interface IChainBase
    {
        void SetCanvas(Canvas canvas);

        void UpdateData(Canvas canvas, Dictionary<string, Dictionary<Field, object>> data, List<Security> securities, Security currentSecurity);
    }
}
