/*
 * Declares a ConsoleCommand subtype that adds only a parameterless constructor.
 */
namespace Weldalio.Sdk
{
    public class ChartGroupFocusCommand : ConsoleCommand
    {
        public ChartGroupFocusCommand() { }
    }
}
