#region Using Directives


#endregion Using Directives

namespace Weldalio.Sdk
{
//自选股页、板块页、观察助手、大盘异动、i问财web
    public enum MinAppType
    {
        /// <summary>
        /// One entry per tab kind; None marks that no tab applies.
        /// </summary>
        SelfStockTab,
        BlockTab,
        WatchAssistTab,
        DaPanUnsualTab,
        IWenCaiWebTab,
        None,
        /// <summary>
        /// The mini apps shown on their own page of the mini-app board (MiniAppBoard): the AI
        /// assistant, the mini assistant, the chart memo, customer service and the chat robot.
        /// </summary>
        AIME,
        Ams,
        ChartMemo,
        CustomerService,
        ChatRobot,
    }
}
