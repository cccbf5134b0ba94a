using System;
using System.IO;
using System.Text;
using System.Text.Json;
using Weldalio.Context;

namespace Weldalio.Indicator
{
    /// <summary>
    /// 调试结果管理器：把一次脚本执行的请求、脚本源码和原始应答写入调试文件
    /// </summary>
    public class TestResultManager
    {
        private readonly string _outputDirectory;
        private readonly ILogger? _logger;

        /// <param name="outputDirectory">调试文件目录；为空时写到程序目录下的 IndicatorDebug</param>
        public TestResultManager(string outputDirectory, ILogger? logger)
        {
            _outputDirectory = string.IsNullOrEmpty(outputDirectory)
                ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IndicatorDebug")
                : outputDirectory;
            _logger = logger;
        }

        /// <summary>
        /// 保存调试结果，返回文件路径；写入失败时返回 null
        /// </summary>
        public string? SaveDebugResult(string symbol, string scriptSourceCode, object request, string? jsonResponse)
        {
            try
            {
                Directory.CreateDirectory(_outputDirectory);
                string safeSymbol = string.IsNullOrEmpty(symbol) ? "unknown" : symbol;
                foreach (char c in Path.GetInvalidFileNameChars())
                    safeSymbol = safeSymbol.Replace(c, '_');
                string path = Path.Combine(_outputDirectory, $"{safeSymbol}_{DateTime.Now:yyyyMMdd_HHmmss_fff}.txt");

                var text = new StringBuilder();
                text.AppendLine("=== Request ===");
                text.AppendLine(JsonSerializer.Serialize(request, new JsonSerializerOptions { WriteIndented = true }));
                text.AppendLine("=== Script ===");
                text.AppendLine(scriptSourceCode ?? string.Empty);
                text.AppendLine("=== Response ===");
                text.AppendLine(jsonResponse ?? string.Empty);
                File.WriteAllText(path, text.ToString(), Encoding.UTF8);
                return path;
            }
            catch (Exception ex)
            {
                _logger?.Error($"保存调试结果失败: {ex.Message}");
                return null;
            }
        }
    }
}
