/*
 * Request and response shapes for script validation. A request wraps script text with a version
 * defaulting to "v1.0.0". A response carries a status code, a message and a list of errors. Each
 * error has a code, a message, a line and column, and an optional start and end range. The manager
 * caches these responses by a hash of the script text.
 */
using System.Collections.Generic;

namespace Weldalio.Indicator
{
    // ========== Request 层 ==========
    public class ValidateScriptRequest
    {
        public ScriptInfo Script { get; set; }
    }

    public class ScriptInfo
    {
        public string Version { get; set; } = "v1.0.0";
        public string Text { get; set; } = "";
    }

    // ========== Response 层 ==========
    public class ValidateScriptResponse
    {
        public int StatusCode { get; set; }
        public string Msg { get; set; } = "";
        public List<ScriptError> Errors { get; set; } = new List<ScriptError>();
    }

    public class ScriptError
    {
        public string Code { get; set; } = "";
        public string Msg { get; set; } = "";
        /// <summary>
        /// The range and both of its positions may be null, so check them before reading.
        /// </summary>
        public ErrorRange? Range { get; set; }
        public int Line { get; set; }
        public int Col { get; set; }
    }

    public class ErrorRange
    {
        public ErrorPosition? Start { get; set; }
        public ErrorPosition? End { get; set; }
    }

    public class ErrorPosition
    {
        public int Line { get; set; }
        public int Column { get; set; }
    }
}
