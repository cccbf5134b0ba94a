/*
 * Plain record of a range between two indexes and two times, with its money, volume and
 * volume-class values.
 */
namespace Weldalio.Widgets
{
    public class RevertData
    {
        public double StartDateTime;
        public double EndDateTime;
        public int StartIndex;
        public int EndIndex;
        public double TotalMoney;
        public double TotalVol;
        public double VolClass;
        /// <summary>
        /// Argument order differs from field order: indexes, money, volume, class, then the start
        /// and end times last.
        /// </summary>
        public RevertData(int start,int end,double money,double volume,double volclass,double starttime,double endtime)
        {
            StartIndex = start;
            EndIndex = end;
            TotalMoney = money;
            TotalVol = volume;
            VolClass = volclass;
            this.StartDateTime = starttime;
            this.EndDateTime = endtime;
        }
    }
}
