/*
 * Web open targets: wencai is 0, F10 1, Pop 2.
 */
namespace Weldalio.Sdk
{
    public enum web_open_type
    {
        wencai,
        F10,
        Pop
    }
}
