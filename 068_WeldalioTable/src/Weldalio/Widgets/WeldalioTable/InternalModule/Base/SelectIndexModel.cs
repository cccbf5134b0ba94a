/*
 * Immutable record pairing an index with an area key; it defaults to -1 and an empty key.
 */
namespace Weldalio.Widgets.WeldalioTable.InternalModule.Base
{
    public record SelectIndexModel
    {
        public int Index { get; init; } = -1;
        public string AreaKey { get; init; } = string.Empty;
    }
}
