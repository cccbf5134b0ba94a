/*
 * Windows versions numbered 0 to 7; Windows11 is 7, after WindowsNext.
 */
namespace Weldalio.Sdk
{
    public enum WinVersion
    {
        WindowsXp,
        Windowsvista,
        Windows7,
        Windows8,
        Windows8_1,
        Windows10,
        WindowsNext,
        Windows11
    }
}
