/*
 * Exposes a synchronous dispatch object named WeldalioSession whose cefNewSession call hands out
 * session ids from a counter on the shared cefWebCenter instance.
 */
using System.Threading;

namespace Weldalio.Sdk.WebIntegration
{
    class Session_dispacth : base_cef_dispatch
    {
        public Session_dispacth(CefWinformBrowser webbrowser):base(webbrowser)
        {

        }

        public string cefNewSession(string name)
        {
            // Interlocked.Increment gives each concurrent caller a distinct id; the id depends
            // only on the counter, so if it starts at 0 the first call returns "1".
            var id = Interlocked.Increment(ref cefWebCenter.get_instance().session_id);
            return id.ToString();
        }

        public override bool isAsync
        {
            get
            {
                return false;
            }
        }
        public override string name
        {
            get
            {
                return "WeldalioSession";
            }
        }

    }
}
