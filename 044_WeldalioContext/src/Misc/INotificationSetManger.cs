/*
 * Boolean notification settings addressed by a type number and a string key, read by GetValue and
 * written by SetValue.
 */
namespace Weldalio.Context.Misc
{
    public interface INotificationSetManger : IWeldalioInterface
    {
        /// <summary>
        /// key的方式，拿到Value值
        /// </summary>
        bool GetValue(int type, string key);

        /// <summary>
        /// key的方式，设置Value值
        /// </summary>
        void SetValue(int type, string key, bool value);
    }
}
