using System;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The Python indicator files as the chart group, the formula editor and the indicator manager ask
    /// Helpers for them: the same lists IndicatorFileHelper makes, under the name these callers use.
    /// </summary>
    public static partial class Helpers
    {
        /// <summary>The user's .py indicators by creation time, oldest first.</summary>
        public static SortedDictionary<DateTime, PackInfo> GetPythonPathFilesByCreatedTime() => IndicatorFileHelper.GetPythonPathFilesByCreatedTime();

        /// <summary>The indicator files with this suffix (.py unless named), the user's or the system's.</summary>
        public static List<PackInfo> GetFormulaPythonPathFiles(bool IsUsers, string suffix = ".py") => IndicatorFileHelper.GetFormulaPathFileListWithSuffix(IsUsers, suffix);

        /// <summary>An indicator's script path (a draft's .txt when save_txt), as IndicatorFileHelper builds it.</summary>
        public static string GetFormulaPythonPath(string pack_name, bool is_candle, bool is_system, bool is_mainpack, bool save_txt) => IndicatorFileHelper.GetFormulaIndicatorPath(pack_name, is_candle, is_system, is_mainpack, save_txt, false, false);
    }
}
