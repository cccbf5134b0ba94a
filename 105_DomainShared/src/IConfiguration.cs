/*
 * Read-only string lookup by key, implemented by the JSON-backed Configuration class.
 */
namespace Domain.Shared
{
    public interface IConfiguration
    {
        string this[string key] { get; }
    }
}
