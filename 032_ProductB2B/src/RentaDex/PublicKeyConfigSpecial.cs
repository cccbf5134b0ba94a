/*
 * Keeps every public key of PublicKeysConfig unchanged.
 */
using Weldalio.Sdk;

namespace Product.B2B.RentaDex
{
    public class PublicKeyConfigSpecial : PublicKeysConfig
    {
    }
}
