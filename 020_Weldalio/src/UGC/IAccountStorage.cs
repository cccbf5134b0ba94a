/*
 * Exposes read-only account details, including a configuration directory and guest status.
 */
namespace Weldalio.UGC
{
    public interface IAccountStorage
    {
        public string Account { get; }

        public string UserConfigDirectory { get; }

        public string Cookies { get; }

        public bool IsGuest { get; }
    }
}
