/*
 * Mutable value pairing a security with a code name string.
 */
namespace Weldalio.Core
{
    public struct ImportantData
    {
        public Security security;

        public string CodeName;
    }
}
