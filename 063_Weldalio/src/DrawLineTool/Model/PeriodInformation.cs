/*
 * A plain holder pairing a period's display name with its integer ID; both properties only read
 * and write their backing fields, with the name starting empty and the ID at zero.
 */
namespace Weldalio.DrawLineTool.Model
{
    public class PeriodInformation
    {
        private string _periodName = string.Empty;
        private int _periodID;

        public string PeriodName
        {
            get
            {
                return _periodName;
            }
            set
            {
                _periodName = value;
            }
        }
        public int PeriodID
        {
            get
            {
                return _periodID;
            }
            set
            {
                _periodID = value;
            }
        }

    }
}
