/*
 * Two commands: check for a new version, or for a rollback version.
 */
namespace Weldalio.Context
{
    public interface IVersionCommand : IWeldalioInterface
    {
        void CheckNewVersion();
        void CheckRollBackVersion();
    }
}
