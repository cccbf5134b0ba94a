namespace Weldalio.Sdk
{
    /// <summary>
    /// 解析类型
    /// </summary>
    public enum AnalysisType
    {
        /// <summary>
        /// The way a reply payload is parsed.
        /// </summary>
        Unknow,
        TrendData,//一分钟、五日数据
        JObject,
        InfoReply,
        NodeXml,//node结构xml数据
        RegexMatch,
        /// <summary>
        /// For example, F10 financial reply data.
        /// </summary>
        Financial,//F10财务数据
    }
}
