/*
 * Contracts for exposing and accepting a security, and for getting and setting a US trading state.
 */
namespace Weldalio.Sdk.ModuleModel
{
    public interface ISecurityCastable
    {
        Weldalio.Core.Security Security { get; }

        void cast_security(Weldalio.Core.Security security);
    }

    public interface IUSATradingStateSettable
    {
        USATradingState UsaTradingState { set; get; }
    }
}
