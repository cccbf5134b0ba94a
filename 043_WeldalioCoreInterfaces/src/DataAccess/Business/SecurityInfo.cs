/*
 * Plain holder pairing a Security with Dzf and CapitalFlow text values.
 */
namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public class SecurityInfo
    {
        public Security Security { get; set; }



        public string Dzf { get; set; }

        public string CapitalFlow { get; set; }
    }
}
