/*
 * Implements IMeasurablity as a logging sink: each of the four action callbacks writes only the
 * module name to Logger at Info level, substituting an empty string when module is null and
 * ignoring the action object, sender, action name and extra arguments.
 */
using Weldalio.Context;
using Weldalio.Util;

namespace Product.Voyager
{
    public class Measurablity : Singleton<Measurablity>, IMeasurablity
    {
        public ILogger Logger { get; } = new Logger();

        public void OnActionEnd(int actionObj, string module, string subModule, object sender, string action, params object[] args)
        {
            Logger.Info(module ?? "");
        }

        public void OnActionStart(int actionObj, string module, string subModule, object sender, string action, params object[] args)
        {
            Logger.Info(module ?? "");
        }

        public void OnActionUpdate(int actionObj, string module, string subModule, object sender, string action, params object[] args)
        {
            Logger.Info(module ?? "");
        }

        public void OnUserAction(string module, string subModule, object sender, string action, params object[] args)
        {
            Logger.Info(module ?? "");
        }
    }
}
