using System;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Format of a code field's value; the names give the date patterns.
    /// </summary>
    public enum CodeFieldFormat
    {
        /// <summary>
        /// Numeric values.
        /// </summary>
        CodeDouble, //double
        /// <summary>
        /// Text values.
        /// </summary>
        CodeString, //String
        /// <summary>
        /// A date in the yyyyMMdd form, for example 20240105.
        /// </summary>
        CodeDataTimeyyyyMMdd, //DataTime YYYYMMDD
        /// <summary>
        /// The same date form with the extra digits the name shows.
        /// </summary>
        CodeDataTimeyyyyMMddmm, //DataTime YYYYMMDDmm
        // The security grid's names: the same text, number and date forms, a yyyy-MM-dd HH:mm:ss time, and
        // its own code columns' kinds.
        Code = CodeString,
        Double = CodeDouble,
        YYMDTime = CodeDataTimeyyyyMMdd,
        YYMDHMSTime = 4,
        Num = 5,
        BlueFlag = 6,
        Remark = 7,
        ShortCode = 8,
        // The paint grid's request function's names for its local sort columns: values compared as
        // they are (text), as numbers, as yyyyMMdd dates and as yyyy-MM-dd HH:mm:ss times.
        默认格式 = CodeString,
        缩小默认格式 = CodeDouble,
        日期格式 = CodeDataTimeyyyyMMdd,
        时间格式 = YYMDHMSTime,
    }
}
