using System.Collections.Generic;

namespace Weldalio.Sdk
{
    /// <summary>
    /// A quick command of the function search (as local_function_command_provider and the
    /// F10 command data give it): its shown name, what it does (open a page, a web page or run a command) and
    /// its parameters ("pageid" for a page, "CommandId" for a command).
    /// </summary>
    public class IwencaiCommand
    {
        public string _name = string.Empty;
        public IwencaiCommandType _datatype = IwencaiCommandType.command;
        public Dictionary<string, string> _params = new Dictionary<string, string>();
    }
}
