/*
 * Carries a command plus three strings, which start empty, for other code to fill.
 */
using System.ComponentModel.Composition;
using Module.FunctionSearch;
using Weldalio.Sdk;
namespace Module.FunctionSearch
{
    public class F10_command_data
    {
        /// <summary>
        /// Stays null until assigned, unlike the string fields.
        /// </summary>
        public IwencaiCommand command;

        public string  baseurl=string.Empty;
        public string html_rul = string.Empty;
        public string code = string.Empty;
    }
}
