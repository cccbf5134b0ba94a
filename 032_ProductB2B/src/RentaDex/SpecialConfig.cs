/*
 * Product configuration whose only override is the QSID, fixed at "301".
 */
using Weldalio.Sdk;

namespace Product.B2B.RentaDex
{
    class SpecialConfig : IConfig
    {
        public override string QSID => "301";
    }
}
