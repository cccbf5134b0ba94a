// Stand-in for CefSharp.BrowserSubprocess.Core: the entry of the browser's helper process. No web
// engine runs, so there is no sub-process work: the helper ends at once with a failing exit code.
using System;

namespace CefSharp.BrowserSubprocess
{
    public static class SelfHost
    {
        public static int Main(string[] args)
        {
            Console.Error.WriteLine("No web engine in this build: the browser sub-process has nothing to run.");
            return 1;
        }
    }
}
