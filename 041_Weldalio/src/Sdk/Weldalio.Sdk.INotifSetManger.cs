/*
 * Per-type boolean settings, addressed by an integer type and a string key.
 */
namespace Weldalio.Sdk
{
    public interface INotifSetManger
    {
        void SetValue(int type, string key, bool value);
        bool GetValue(int type, string key);
    }
}
