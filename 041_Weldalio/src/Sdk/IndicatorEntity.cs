/*
 * Defines the string prefixes that mark an indicator key's source and whether it goes on the main
 * chart or a deputy pane. It also holds the file suffixes for script sources and a helper that
 * turns a bare script ID into a prefixed key.
 */
using Weldalio.Context;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public class IndicatorEntity
    {
        /// <summary>
        /// 系统指标 MAIN_ 
        /// </summary>
        public const string SystemMainPrefix = "MAIN_";

        /// <summary>
        /// 用户自定义python主图指标 UMAIN_ 
        /// </summary>
        public const string UserPythonCustomMainPrefix = "UMAIN_";

        /// <summary>
        /// 用户自定义python副图指标 UFUTU_ 
        /// </summary>
        public const string UserPythonCustomDeputyPrefix = "UFUTU_";

        /// <summary>
        /// 用户自定义myLanguage主图指标 MLMAIN_ 
        /// </summary>
        public const string UserMyLanguageCustomMainPrefix = "MLMAIN_";

        /// <summary>
        /// 用户自定义myLanguage副图指标 MLFUTU_ 
        /// </summary>
        public const string UserMyLanguageCustomDeputyPrefix = "MLFUTU_";

        public const string UserStrategyCustomMainPrefix = "StrategyMain_";
        public const string UserPatternCustomMainPrefix = "PatternMain_";

        public const string UserPineScriptCustomMainPrefix = "PineScriptMain_";
        public const string UserPineScriptCustomDeputyPrefix = "PineScript_";

        /// <summary>
        /// Groups the four prefixes given to Pine, strategy and pattern scripts, apart from the
        /// system, Python and MyLanguage prefixes.
        /// </summary>
        public static readonly List<string> PinePrefix = new List<string>()
        {
             UserPineScriptCustomMainPrefix, UserPineScriptCustomDeputyPrefix,UserStrategyCustomMainPrefix,UserPatternCustomMainPrefix
        };

        /// <summary>
        /// Python文件后缀
        /// </summary>
        public const string PythonFileSuffix = ".py";

        /// <summary>
        /// MyLanguage文件后缀
        /// </summary>
        public const string MyLanguageFileSuffix = ".yhb";

        /// <summary>
        /// 文本文件后缀
        /// </summary>
        public const string TextFileSuffix = ".txt";

        /// <summary>
        /// The prefix follows Type and, for some types, Model; pineScript must not be null. With id
        /// abc, Strategy gives StrategyMain_abc whatever the model. PineScript gives
        /// PineScriptMain_abc with overlay and PineScript_abc with any other model. Pattern with
        /// overlay gives PatternMain_abc, and any other case returns abc unchanged.
        /// </summary>
        public static string GetFullId(string id, IPineScript pineScript) 
        {
            var fullId = id;

            if (pineScript.Type == "Strategy")
            {
                fullId = UserStrategyCustomMainPrefix + id;
            }
            else if (pineScript.Type == "PineScript")
            {
                if (pineScript.Model == "overlay")
                {
                    fullId = UserPineScriptCustomMainPrefix + id;
                }
                else
                {
                    fullId = UserPineScriptCustomDeputyPrefix + id;
                }
            }
            else if (pineScript.Type == "Pattern" && pineScript.Model == "overlay")
            {
                fullId = UserPatternCustomMainPrefix + id;
            }

            return fullId;
        }
    }
}
