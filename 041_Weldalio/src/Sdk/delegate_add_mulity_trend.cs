/*
 * Callback taking an integer type and an untyped object payload.
 */
namespace Weldalio.Sdk
{
    public delegate void delegate_add_mulity_trend(int type, object p);
}
