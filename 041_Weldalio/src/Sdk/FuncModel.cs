using System.Collections.Generic;

namespace Weldalio.Sdk
{
    /// <summary>
    /// One built-in formula function entry, deserialized from the function reference file.
    /// </summary>
    public class FuncModel
    {
        /// <summary>
        /// id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 定义
        /// </summary>
        public string FuncDefine { get; set; }

        /// <summary>
        /// 短定义
        /// </summary>
        public string ShortDefine { get; set; }

        /// <summary>
        /// 分类，例如趋势分类，鸟类
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// 用法
        /// </summary>
        public string Instruction { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 示例说明
        /// </summary>
        public string Example { get; set; }

        /// <summary>
        /// 示例
        /// </summary>
        public string ShortExample { get; set; }

        /// <summary>
        /// 仅支持产品
        /// </summary>
        public string SupportProduct { get; set; }

        /// <summary>
        /// 参数说明
        /// </summary>
        public string ParamDesp { get; set; }

        /// <summary>
        /// 是否是括号指标，0 不是， 1 是
        /// </summary>
        public int IsBracketFunction { get; set; }
    }

    /// <summary>
    /// Response wrapper for that file. The function list is in Data, which can be null if the file
    /// has no such field.
    /// </summary>
    public class FuncModelResp
    {
        public int Code { get; set; }

        public string Msg { get; set; }

        public List<FuncModel> Data { get; set; }

    }

}
