using System.Threading.Tasks;
using Weldalio.Core;

namespace Weldalio.Widgets
{
    /// <summary>
    /// A mini trend tile that a list row owns: the row stops or feeds its requests, hands it the
    /// row's own pushes in place of a subscription, refreshes it from the row's timer and recolours
    /// its line when the row's rise colour changes.
    /// </summary>
    public interface IMiniTrendRequestSettable
    {
        bool IsStopRequest { set; }

        bool IsSubscribe { set; }

        bool IsTimerRequestMode { set; }

        void InsertPushedData(TrendPushDataV2 lastedPushReply);

        void ReplotTrendLine(string foregroundKey = null);

        Task TimerRequestTrendAsyac();
    }
}
