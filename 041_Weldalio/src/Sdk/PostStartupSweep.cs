/*
 * Runs one endless background loop that re-checks the modules registered with the plugin verifier
 * and reports each distinct integrity finding once. ScheduleOnce starts the loop at most once per
 * process. Each round runs the verifier's self-check, then CheckModule for every registered path,
 * pausing SweepIntervalMs between modules and RoundIntervalMs between rounds. A module whose
 * code-section hash changed is accepted, and its baseline refreshed, when its publisher signature
 * still verifies. Otherwise Publish logs the finding and sends a trace entry under the Security
 * module.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.Interface.Plugin;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.ClientMonitor;
using ModuleType = Weldalio.Sdk.ClientMonitor.ModuleType;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 启动后防伪巡检：
    /// 启动后等待 5 分钟 → 每轮逐个检测已登记模块（间隔 30 秒）→ 每轮结束后等待 30 分钟再进行下一轮。
    /// 检测不通过则经 TraceIDControl 上报（模块 = Security）。
    /// </summary>
    public static class PostStartupSweep
    {
        /// 两次模块巡检的间隔（毫秒）= 30 秒
        public static int SweepIntervalMs { get; set; } = 30000;

        /// 每轮巡检结束后的间隔（毫秒）= 30 分钟
        public static int RoundIntervalMs { get; set; } = 30 * 60 * 1000;

        /// 首轮巡检前等待（毫秒）= 5 分钟
        public static int InitialDelayMs { get; set; } = 5 * 60 * 1000;

        private static readonly object ReportLock = new object();
        /// <summary>
        /// Keys are target|detail and are never removed, so an identical finding is reported once
        /// per process, while a new detail text for the same target is reported again.
        /// </summary>
        private static HashSet<string> _published = new HashSet<string>();

        /// <summary>
        /// 定时防伪复核：调度后一直循环、永不退出，重复调用只生效一次。
        /// 每轮执行自校验并逐个复核已登记模块，轮次之间等待 <see cref="RoundIntervalMs"/>。
        /// </summary>
        public static void ScheduleOnce()
        {
            // CompareExchange moves _scheduled from 0 to 1 for the first caller only, so repeated
            // or concurrent calls, such as each Load call, start no second loop.
            if (Interlocked.CompareExchange(ref _scheduled, 1, 0) != 0)
                return; // 已调度过

            Task.Run(async () =>
            {
                try
                {
                    // 首轮检测前等待，让程序集加载完成后再检测
                    await Task.Delay(Math.Max(0, InitialDelayMs)).ConfigureAwait(false);

                    // 循环巡检、永不退出
                    while (true)
                    {
                        try
                        {
                            // An exception in one round is logged, and the loop still goes on to
                            // the next round.
                            RunRound();
                        }
                        catch (Exception e)
                        {
                            Logger.Error("PostStartupSweep round error: " + e.Message);
                        }
                        // RoundIntervalMs is passed without clamping: -1 waits forever, and any
                        // other negative value throws, which ends the loop through the outer
                        // catch.
                        await Task.Delay(RoundIntervalMs).ConfigureAwait(false);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error("PostStartupSweep error: " + e.Message);
                }
            });
        }

        /// <summary>
        /// 执行一轮防伪巡检：自校验 + 逐个已登记模块复核（验签器经 PluginVerifierFacade.Current 取得）。
        /// </summary>
        private static void RunRound()
        {
            // The verifier is read again each round, so one registered after startup is used from
            // the next round on.
            var verifier = PluginVerifierFacade.Current;
            if (verifier == null)
            {
                Logger.Error("PostStartupSweep | 安全校验器未注入（PluginVerifierFacade.Current 为 null），本轮无基线可巡检");
                return;
            }

            string selfDetail;
            if (!verifier.SelfCheck(out selfDetail))
            {
                // A failed self-check is reported but does not stop the module checks that follow.
                Publish("SELF-CHECK", selfDetail, SubModuleType.ApiHookGuard);
            }

            List<string> modules;
            // The registered modules are copied into a list before checking, so the round walks a
            // snapshot taken at this point.
            try { modules = new List<string>(verifier.EnumerateRegisteredModules()); }
            catch (Exception e) { Logger.Error("PostStartupSweep 枚举基线失败: " + e.Message); return; }

            foreach (var path in modules)
            {
                CheckModule(verifier, path);
                // The pause also follows the last module, so a round of N modules lasts at least N
                // × SweepIntervalMs; 10 modules at 30000 ms take 5 minutes before the round wait
                // begins.
                Thread.Sleep(Math.Max(0, SweepIntervalMs));
            }
        }

        private static void CheckModule(IPluginVerifier verifier, string modulePath)
        {
            // 子项一：代码段哈希比对
            string codeDetail;
            if (!verifier.IsCodeSectionChanged(modulePath, out codeDetail)) return; // 无变化则通过
            // 无基线（首次出现）则跳过
            if (codeDetail != null && codeDetail.StartsWith("未登记基线", StringComparison.Ordinal))
                return;

            // 子项二：发布者签名复核（防重签）
            string verifyDetail;
            // Reached only for a module that has a baseline and whose code-section hash changed.
            if (verifier.Verify(modulePath, out verifyDetail))
            {
                // 哈希偏离但发布者签名通过 = 正常更新，刷新基线放行
                string refreshFailReason;
                // A failed refresh is only logged; the module passes this round and will be found
                // changed and re-verified in the next round.
                verifier.RegisterBaseline(modulePath, out refreshFailReason);
                string refreshNote = string.IsNullOrEmpty(refreshFailReason)
                    ? "正常更新，已刷新基线放行"
                    : "正常更新，但基线刷新失败: " + refreshFailReason;
                Logger.Info("PostStartupSweep | " + modulePath + " | 哈希偏离但签名复核通过 -> " + refreshNote);
                return;
            }

            // 真正的篡改/伪造
            Publish(modulePath, codeDetail + " | 签名复核未通过: " + verifyDetail,
                SubModuleType.PostStartupSweep);
        }

        private static void Publish(string target, string detail, SubModuleType subModule)
        {
            var key = target + "|" + detail;
            // The lock guards only the set; logging and reporting happen outside it.
            lock (ReportLock)
            {
                if (_published.Contains(key)) return;
                _published.Add(key);
            }

            var message = "安全巡检未通过: Target=" + target + " | Detail=" + detail;
            Logger.Error("PostStartupSweep | " + message);
            try
            {
                // A reporting failure is logged but the key stays recorded, so that finding is not
                // sent again.
                TraceIDControl.Instance.AddTraceID(ModuleType.Security, subModule, 0, message, "");
            }
            catch (Exception e)
            {
                Logger.Error("PostStartupSweep 上报失败: " + e.Message);
            }
        }

        /// <summary>
        /// Stays 0 until the first ScheduleOnce call sets it to 1, and is never reset.
        /// </summary>
        private static int _scheduled = 0;
    }
}
