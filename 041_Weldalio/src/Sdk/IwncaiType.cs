/*
 * Marks a grid header, a page tab, or neither as the context.
 */
namespace Weldalio.Sdk
{
    public enum IwncaiType
    {
        GridHeader,
        PageTab,
        None
    }
}
