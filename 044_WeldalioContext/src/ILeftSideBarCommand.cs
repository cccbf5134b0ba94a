/*
 * Opens left side bar functions: one picked from GetSupportedFunctions, an Aime question, or named
 * views such as decision, discussion, applets, stock diagnosis, news flash and market watching. It
 * also embeds, detaches or closes the Claw client. Each of these calls returns a bool.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Context
{
    public interface ILeftSideBarCommand : IWeldalioInterface
    {
        IEnumerable<ILeftBarFunction> GetSupportedFunctions();

        bool OpenLeftSideBar(ILeftBarFunction func);

        bool OpenAimeWithQuestion(string aimeQuestion);

        //打开投研决策网站
        bool OpenDecision();

        //打开投研社区
        bool OpenDiscussion();

        //打开左侧应用栏
        bool OpenAppletBar();

        //打开股票诊断
        bool OpenDiagnosisStock();

        //打开快讯速览
        bool OpenNewsFlash();

        //打开盯盘市场
        bool OpenWatchingMarket();

        //嵌入小白客户端
        bool EmbedClawClient(IntPtr childHwnd);

        //剥离小白客户端
        bool DetachClawClient();

        //关闭小白客户端
        bool CloseClawClient();
    }
}
