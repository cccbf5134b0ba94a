using System;

namespace Weldalio.Sdk.Misc
{
    /// <summary>
    /// The running program as its callers reach it (written from them: no file held it): the folder
    /// the program runs from, with its closing separator, to which they append "modules\...".
    /// </summary>
    public static class application
    {
        public static string current_path()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }
    }
}
