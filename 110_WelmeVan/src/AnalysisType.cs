/*
 * Analysis kinds, with Unknow as the zero default value.
 */
namespace WelmeVan
{
    enum AnalysisType
    {
        Unknow = 0,
        TrendData = 1,
        JObject = 2,
        InfoReply = 3,
        NodeXml = 4,
        RegexMatch = 5,
        Financial = 6,
    }
}
