/*
 * Holds one run of adjacent trade rows found by TradeDetailCache.CalcAllReverData: its start and
 * end indexes within the scanned batch, the summed money and volume, the shared volclass, and its
 * first and last date_time.
 */
namespace Module.TransactionDetails
{
    public class RevertData
    {
        public double StartDateTime = 0;
        public double EndDateTime = 0;

        public int StartIndex = 0;
        public int EndIndex = 0;

        public double TotalMoney = 0;
        public double TotalVol = 0;
        public double VolClass = 0;

        public RevertData(int start, int end, double money, double volume, double volclass, double starttime, double endtime)
        {
            StartIndex = start;
            EndIndex = end;
            TotalMoney = money;
            TotalVol = volume;
            VolClass = volclass;
            StartDateTime = starttime;
            EndDateTime = endtime;
        }
    }
}
