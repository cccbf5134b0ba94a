/*
 * Appends a script error's line number to its message after the marker "ERRLINE:" and later splits
 * it back out, so the number travels inside the message string.
 */
namespace Weldalio.Sdk {
    using System;

    public class ScriptParserErrMsg {
        private static readonly string ERR_LINE_STR = "ERRLINE:";

        public static void SplitErrMsgAndLine(ref string errMsg, ref int errLine, bool isTitle = false) {
            if (!string.IsNullOrEmpty(errMsg)) {
                int index = errMsg.IndexOf(ERR_LINE_STR);
                if (index != -1) {
                    // For "bad token ERRLINE:12", errLine becomes 12 and errMsg becomes "bad token
                    // ". Text after the marker that is not an integer sets errLine to 0.
                    int.TryParse(errMsg.Substring(index + ERR_LINE_STR.Length, errMsg.Length - index - ERR_LINE_STR.Length), out errLine);
                    if (!isTitle) {
                        errMsg = errMsg.Substring(0, index);
                    } else {
                        int bracketIndex = errMsg.IndexOf("]");
                        // In title mode, "[f1]bad ERRLINE:3" becomes "bad ". If there is no "]",
                        // or nothing between "]" and the marker, the plain prefix before the
                        // marker is used.
                        if (((bracketIndex != -1) && ((bracketIndex + 1) < errMsg.Length)) && ((index - bracketIndex) > 1)) {
                            errMsg = errMsg.Substring(bracketIndex + 1, (index - bracketIndex) - 1);
                        } else {
                            errMsg = errMsg.Substring(0, index);
                        }
                    }
                }
            }
        }

        public static void AddErrLineToErrMsg(ref string errMsg, string errLine) {
            errMsg = errMsg + ERR_LINE_STR + errLine;
        }
    }
}
