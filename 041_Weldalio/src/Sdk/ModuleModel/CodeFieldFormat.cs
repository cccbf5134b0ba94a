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
        CodeDataTimeyyyyMMddmm //DataTime YYYYMMDDmm
    }
}
