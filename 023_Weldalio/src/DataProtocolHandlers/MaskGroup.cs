/*
 * Mask groups Bank1 to Bank7 in steps of 4096, plus Default at zero.
 */
namespace DataProtocolHandlers
{
    internal enum MaskGroup
    {
        Bank1 = 4096,
        Bank2 = 8192,
        Bank3 = 12288,
        Bank4 = 16384,
        Bank5 = 20480,
        Bank6 = 24576,
        Bank7 = 28672,
        Default = 0,
    }
}
