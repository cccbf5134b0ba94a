/*
 * Data classes for configured client actions. Func holds an action and its parameter. DoAction
 * looks the handler up in the AdRequester singleton's function_todo_dic and passes it Param with
 * the caller's context. Link and QuitProfile add display fields.
 */
using Weldalio.Util;
using System.Collections.Generic;
using System.Windows.Controls;
namespace Weldalio.Common
{

    public class PassToFunction
    {
        public Function function { get; set; }
        public Dictionary<ParamName, object> extra_data { get; set; }
    }
    public class Func
    {
        public action FuncName { set; get; }

        public string Param { set; get; }

        /// <summary>
        /// An action with no handler in the dictionary does nothing.
        /// </summary>
        public void DoAction(PassToFunction function)
        {
            if (AdRequester.getInstance( ).function_todo_dic.TryGetValue(FuncName, out var value))
            {
                value.Invoke(Param, function);
            }
        }
    }

    public class Link : Func
    {
        public string Text { set; get; }

        public string FontColor { get; set; }
    }
    public class QuitProfile : Func
    {
        /// <summary>
        /// 前景色
        /// </summary>
        public string ForeColor { get; set; }
        public string ImageUrl { get; set; }
        public string AdUrl { get; set; }
    }
}
