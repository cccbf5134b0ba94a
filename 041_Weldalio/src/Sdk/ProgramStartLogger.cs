/*
 * Collects timed startup log lines in memory and writes them to Cache/ProgramStartLog.txt, but
 * only after Init finds EditionControl.xml in the base directory; otherwise every call returns at
 * once. ReStart resets the shared BenchMarkManager stopwatch and opens a section, AddLog stamps
 * each line with its elapsed milliseconds, and Stop closes the section and writes the file.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Weldalio.Sdk;

/// <summary>
/// 用于辅助排查每一个原生模块加载的耗时
/// </summary>
public static class ProgramStartLogger
{
    private static List<string> LoggerList { get; } = new List<string>();
    public static bool IsEnable { get; private set; }
    private static string LoggerFilePath { get; set; }

    public static void Init()
    {
        string currentDir = AppDomain.CurrentDomain.BaseDirectory;
        if (File.Exists(Path.Combine(currentDir, "EditionControl.xml")))
        {
            IsEnable = true;
            LoggerFilePath = Path.Combine(currentDir, "Cache", "ProgramStartLog.txt");
        }
    }

    public static void ReStart(string key)
    {
        if (!IsEnable) return;

        BenchMarkManager.Current.stopwatch.Restart();
        AddSpecialLog($"------------------------{key}------------------------");
        AddLog("stopwatch Start!");
    }

    public static void Stop()
    {
        if (!IsEnable) return;

        BenchMarkManager.Current.stopwatch.Stop();

        AddLog("stopwatch Stop!");
        AddSpecialLog("------------------------End------------------------");
        WriteToFile();
    }

    private static void WriteToFile()
    {
        if (!IsEnable) return;

        // The list is copied before the background write, so lines added meanwhile do not change
        // what is written. It is never cleared, so each Stop rewrites the whole history and
        // overwrites the file.
        string[] snapshot = LoggerList.ToArray();
        Task.Run(() =>
        {
            try
            {
                File.WriteAllLines(LoggerFilePath, snapshot);
            }
            catch (Exception ex)
            {
                // A missing Cache folder or a locked file only produces an error log entry.
                Logger.Error($"WriteToFile Error:{ex.Message}");
            }
        });
    }

    public static void AddSpecialLog(string log)
    {
        if (!IsEnable) return;

        LoggerList.Add(log);
    }

    public static void AddLog(string log)
    {
        if (!IsEnable) return;

        string text = string.Format("Time:【{0}】{1}", BenchMarkManager.Current.stopwatch.ElapsedMilliseconds, log);
        LoggerList.Add(text);
    }
}
