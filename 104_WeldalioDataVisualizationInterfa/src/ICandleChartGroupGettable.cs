/*
 * The contract a candle chart group offers its callers: formula packs, an awaitable
 * request-and-plot, and a zoom index with a lock flag.
 */
using System.Threading.Tasks;

namespace Weldalio.DataVisualization.Interface
{
    public interface ICandleChartGroupGettable
    {
        IFormulaGettable GetFormulaPack();

        IFormulaGettable GetMyLanguagePack(bool isMain);

        Task DoRequestAndPlot();

        int GetZoomIndex();
        void SetZoomIndex(int zoomIndex, bool isLock);

        void SetTestMode();
    }
}
