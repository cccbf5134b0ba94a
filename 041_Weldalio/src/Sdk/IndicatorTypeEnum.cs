/*
 * Names four indicator kinds, whose values run 0 to 3 in declared order.
 */
#region usings


#endregion

namespace Weldalio.Sdk
{
    public enum IndicatorTypeEnum
    {
        MyLanguage,
        PineScript,
        Strategy,
        Pattern,
    }
}
