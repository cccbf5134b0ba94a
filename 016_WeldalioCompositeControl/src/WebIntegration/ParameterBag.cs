using System.Collections.Generic;
using Jalsavan.Sdk;
using Newtonsoft.Json;

namespace Weldalio.CompositeControl.WebIntegration
{
    /// <summary>
    /// The settings a page writes by key through the Util dispatcher (setData, setEnvironment,
    /// getKLineInfo, setNewWinOpenMethod): the client's settings, the user-level settings and the
    /// user's arguments, kept as one model of the program's settings store
    /// (AppService.ConfigAccessor, users\config\ParameterBag.json). set* change the loaded bag;
    /// save_setting and save_user_setting write it, the user-level part with the rest.
    /// </summary>
    public class ParameterBag
    {
        public Dictionary<string, object> Settings { get; set; } = new Dictionary<string, object>();

        public Dictionary<string, object> UserLevel { get; set; } = new Dictionary<string, object>();

        public Dictionary<string, object> UserArgs { get; set; } = new Dictionary<string, object>();

        public static ParameterBag current => AppService.ConfigAccessor.Get<ParameterBag>();

        public static void set(string key, object value) => current.Settings[key] = value;

        public static void set_user_level(string key, object value) => current.UserLevel[key] = value;

        public static void set_user_args(string key, object value) => current.UserArgs[key] = value;

        public static void save_setting() => AppService.ConfigAccessor.Set(current);

        public static void save_user_setting() => save_setting();

        public override string ToString() => JsonConvert.SerializeObject(this);
    }
}
