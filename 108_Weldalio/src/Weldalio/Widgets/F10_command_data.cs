/*
 * Plain data holder pairing an IwencaiCommand with three strings, each initialised empty rather
 * than null.
 */
using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    public class F10_command_data
    {
        public IwencaiCommand command;

        public string baseurl = string.Empty;
        public string html_rul = string.Empty;
        public string code = string.Empty;
    }
}
