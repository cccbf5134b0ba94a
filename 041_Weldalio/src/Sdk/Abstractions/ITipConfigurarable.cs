/*
 * Flags choosing whether a tip shows its Ok and Cancel buttons.
 */
namespace Weldalio.Sdk.Abstractions
{
    public interface ITipConfigurarable
    {
        bool ShowOk { get; set; }

        bool ShowCancel { get; set; }
    }
}
