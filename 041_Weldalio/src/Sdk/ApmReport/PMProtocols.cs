/*
 * Plain settings objects for the native performance monitor, one per module it can start, each
 * carrying the app_id. They have no JsonPropertyName attributes, so System.Text.Json with default
 * options writes their property names as they stand.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using System.Collections.Generic;

namespace Weldalio.Sdk.ApmReport
{
    internal class PerformanceStartInfo
    {
        public string app_id { get; set; }
        public string productName { get; set; }
        public string productBuild { get; set; }
        public string productVersion { get; set; }
        public bool needStartPerformance { get; set; }
        /// <summary>
        /// Nullable so it can be left unset. With default serializer options it is written as null
        /// rather than left out.
        /// </summary>
        public int? performanceProcessId { get; set; }
        public string performancePath { get; set; }
    }

    internal class BaseMetricInfo
    {
        public string app_id { get; set; }
        public string moduleName { get; set; }
        public int currentProcessId { get; set; }
        public int mainThreadId { get; set; }
    }

    internal class CustomMetricInfo
    {
        public string app_id { get; set; }
        public List<string> moduleList { get; set; }
    }

    internal class LogUploadInfo
    {
        public string app_id { get; set; }
        public string moduleName { get; set; }
    }

    internal class HungInfo
    {
        public string app_id { get; set; }
        public string moduleName { get; set; }
        public int currentProcessId { get; set; }
        public long delayCheckWnd { get; set; }
    }

    internal class EventCollectorInfo
    {
        public string app_id { get; set; }
        public string appName { get; set; }
    }
}
