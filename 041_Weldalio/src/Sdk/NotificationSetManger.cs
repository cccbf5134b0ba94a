using Weldalio.Context.Misc;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The user's notification settings: per notification type (NotificationTypes) a switch under
    /// each key ("Subscrip", "popuWindow"), kept in the user's settings (personal_center) under
    /// "notification_set/&lt;type&gt;/&lt;key&gt;". A switch never set is off.
    /// </summary>
    public class NotificationSetManger : INotificationSetManger
    {
        public static NotificationSetManger Current { get; } = new NotificationSetManger(personal_center.instance);

        private readonly personal_center settings;

        public NotificationSetManger(personal_center settings)
        {
            this.settings = settings;
        }

        public bool GetValue(int type, string key)
        {
            return settings.GetBoolValue(Key(type, key));
        }

        public void SetValue(int type, string key, bool value)
        {
            settings.SetBoolValue(Key(type, key), value);
        }

        private static string Key(int type, string key)
        {
            return "notification_set/" + type + "/" + key;
        }
    }
}
