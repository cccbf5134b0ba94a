/*
 * Decides whether a candle indicator key belongs on a deputy pane by testing whether it is a
 * main-chart indicator and inverting the answer. System pack names are judged by the system
 * variable map; other keys are judged by a few fixed keys and by their prefixes.
 */
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public static class IndicatorHelper
    {
        public static bool IsCandleDeputyIndicator(string key)
        {
            return IsCandleMainOrDeputyIndicator(key, false);
        }

        private static bool IsCandleMainOrDeputyIndicator(string key, bool isMain)
        {
            // These two keys return false before any inversion, so they count as neither main nor
            // deputy. key must not be null, since Equals is called on it.
            if (key.Equals(IndicatorKeys.CandlePack) || key.Equals(IndicatorKeys.CandleCFQSet))
            {
                return false;
            }

            var mainPrefix = new List<string>
            {
                IndicatorEntity.SystemMainPrefix,
                IndicatorEntity.UserPythonCustomMainPrefix,
                IndicatorEntity.UserMyLanguageCustomMainPrefix,
                IndicatorEntity.UserPineScriptCustomMainPrefix,
                IndicatorEntity.UserStrategyCustomMainPrefix,
                IndicatorEntity.UserPatternCustomMainPrefix,
            };

            var deputyPrefix = new List<string>
            {
                IndicatorEntity.UserPythonCustomDeputyPrefix,
                IndicatorEntity.UserMyLanguageCustomDeputyPrefix,
                IndicatorEntity.UserPineScriptCustomDeputyPrefix,
            };

            var flag = false;
            // A system pack counts as main only when DicKeyToMainPackName has an entry for it; the
            // looked-up value is not used.
            if (system_variable_instance.instance.list_system_packname.Contains(key))
            {
                if (system_variable_instance.instance.DicKeyToMainPackName.TryGetValue(key, out string ppackKey))
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }
            else
            {
                bool isSysypass = false;
                bool isUserPypass = false;
                foreach (var prefix in mainPrefix)
                {
                    if (key.StartsWith(prefix))
                    {
                        isSysypass = true;
                        break;
                    }
                }

                foreach (var prefix in deputyPrefix)
                {
                    if (key.StartsWith(prefix))
                    {
                        isUserPypass = true;
                        break;
                    }
                }

                // Order matters: the two fixed keys are checked before the prefixes, and a key
                // with no main prefix is not main, so after inversion any unrecognised key is a
                // deputy. Example: UFUTU_x and an unknown key both give deputy true, while MAIN_x
                // gives false.
                if (key == IndicatorKeys.CandleMyLanguagePack)
                {
                    flag = false;
                }
                else if (key == "主图七彩K线")
                {
                    flag = true;
                }
                else if (isSysypass)
                {
                    flag = true;
                }
                else if (isUserPypass)
                {
                    flag = false;
                }
                else
                {
                    flag = false;
                }
            }

            // Inverting lets the deputy question reuse the same main-chart test.
            if (!isMain)
            {
                flag = !flag;
            }
            return flag;
        }
    }
}
