/*
 * Parameterless callback that IndexDetailWatchLayout passes to each IndexDetailWatch it builds.
 */
namespace Weldalio.Widgets
{
    public delegate void ReturnButtonClick();
}
