/*
 * Provides a startup stage trace whose calls compile only in LUMI_JOINT_BUILD builds.
 */
using System.Diagnostics;
namespace Weldalio.Sdk.ModuleModel.LumiPrimary
{
/// <summary>仅联合构建输出阶段 ID，不携带令牌或进程控制词汇。</summary>
public static class PrimaryStartupTrace
{
    [Conditional("LUMI_JOINT_BUILD")]
    public static void Write(PrimaryStartupStage stage) { }
}
}
