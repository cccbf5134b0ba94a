using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The positions of one contract that the futures position board (FuturePositionWidget) shows:
    /// each report of FutureOrderHelper.PositionNotify replaces them with the reported positions of
    /// the board's security. The board stands in 076's index-futures page and 108's DIY
    /// brief board.
    /// </summary>
    public class FuturePositionSelection
    {
        public Security Security { get; set; } = Security.BadSecurity;

        public List<FuturePosition> Positions { get; private set; } = new List<FuturePosition>();

        /// <summary>
        /// Keeps the reported positions whose contract is the security's, or, for a continuous
        /// ("9999") code, its variety's main contract, as the chart group matches its cost lines.
        /// A null report clears them.
        /// </summary>
        public void Update(List<FuturePosition> reported)
        {
            if (Security.IsNullOrBad(Security) || reported == null)
            {
                Positions = new List<FuturePosition>();
                return;
            }
            string code = Security.Code.ToString();
            if (code.Contains("9999"))
            {
                code = MainContractClass.Getinstance().GetMainSecurity(Security).Code.ToString();
            }
            Positions = reported.Where(position => position.Code == code).ToList();
        }
    }
}
