/*
 * Readable and settable StrategyTypeChangedDelegate callback for strategy type changes.
 */
namespace Weldalio.Sdk
{
    public interface IStratrgyTypeChanged
    {
        StrategyTypeChangedDelegate StrategyTypeChanged { get; set; }
    }
}
