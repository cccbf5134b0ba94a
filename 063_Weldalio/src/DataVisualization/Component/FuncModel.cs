/*
 * Data shapes for the function library. FuncModel describes one function with its definition,
 * category, help text, examples and supported products, and FuncModelResp wraps a list of them
 * with a status code and message.
 */
using System.Collections.Generic;

namespace Weldalio.DataVisualization.Component
{
    public class FuncModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string FuncDefine { get; set; }

        public string ShortDefine { get; set; }

        // The name the newer formula editor (016 MyLanguageEditor) reads the short define under.
        public string short_define => ShortDefine;


        public string Category { get; set; }

        public string Instruction { get; set; }

        public string Remark { get; set; }

        public string Example { get; set; }

        public string ShortExample { get; set; }

        /// <summary>
        /// Kept as a plain string; no parsing or splitting happens here.
        /// </summary>
        public string SupportProduct { get; set; }

        /// <summary>
        /// 参数说明
        /// </summary>
        public string ParamDesp { get; set; }

        /// <summary>
        /// 是否首字符为（的内建函数
        /// </summary>
        public int IsBracketFunction { get; set; } = 0;
    }

    /// <summary>
    /// Response envelope: Code and Msg carry the status, and Data holds the functions.
    /// </summary>
    public class FuncModelResp
    {
        public int Code { get; set; }

        public string Msg { get; set; }

        /// <summary>
        /// Stays null unless assigned; no empty list is created.
        /// </summary>
        public List<FuncModel> Data { get; set; }
    }
}
