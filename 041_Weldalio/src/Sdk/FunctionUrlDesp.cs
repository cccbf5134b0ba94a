/*
 * Describes a response made of a numeric code, a message and a payload that holds a list of
 * FuncModel entries.
 */
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public class FunctionUrlDesp
    {
        public int code { get; set; }
        public string msg { get; set; }
        public FunctionUrlDespItem data { get; set; }
    }
    public class FunctionUrlDespItem
    {
        public List<FuncModel> functions { get; set; }
    }
}
