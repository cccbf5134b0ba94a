/*
 * Uses the base tab configuration unchanged. InstanceFactory returns this type.
 */
using Weldalio.Sdk;

namespace Product.B2B.RentaDex
{
    class EnableTabConfigSpecial : EnableTabConfig
    {
    }
}
