/*
 * Reports a formula stage to APM as a JSON custom metric holding packname and costTime (as a
 * double under timecost); does nothing when the monitoring API is unavailable.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace Weldalio.Sdk
{
	public static class FormulaApmMonitor
    {
        public static void PostFormulaStageMetricToApm(string packName, int costTime)
        {
            if (!ApmReport.HxPerfMonApi.IsAvailable)
                return;
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("timecost", (double)costTime);
            dict.Add("packname", packName);
            ApmReport.PerformanceMonitor.PostCustomMetricToApm("weldalio_formula_stage", "apm_client_pc_weldalio_formula_stage",
              JsonSerializer.Serialize(dict));
        }
    }
}
