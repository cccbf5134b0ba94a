namespace Weldalio.Core
{
    /// <summary>
    /// 请求Level2行情 事件id
    /// </summary>
    public enum Level2RequestId
    {
        //无效
        PACKET_BAD = 0, 
        //买队列
        PACKET_ID_REQUEST_LEV2_BUYORDER = 0x0000DF,
        //卖队列
        PACKET_ID_REQUEST_LEV2_SELLORDER = 0x0000E0,
        //买档
        PACKET_ID_REQUEST_LEV2_BUY = 0x0000DD,
        //卖档
        PACKET_ID_REQUEST_LEV2_SELL = 0x0000DE,
        //逐笔成交
        PACKET_ID_REQUEST_LEV2_ORDER = 0x0000E1,
        //十档500强
        PACKET_ID_REQUEST_LEV2_BIDASK500 = 0x0000E2,
        //补充买队列
        ALL_PACKET_ID_REQUEST_LEV2_BUYORDER = 0x000004C9,
        //补充卖队列
        ALL_PACKET_ID_REQUEST_LEV2_SELLORDER = 0x000004CA,
        // 108's bid/ask queue board's names for the same queues: the first-price queues and the full ones.
        BUY_5_QUEUE = PACKET_ID_REQUEST_LEV2_BUYORDER,
        SELL_5_QUEUE = PACKET_ID_REQUEST_LEV2_SELLORDER,
        BUY_FULL_QUEUE = ALL_PACKET_ID_REQUEST_LEV2_BUYORDER,
        SELL_FULL_QUEUE = ALL_PACKET_ID_REQUEST_LEV2_SELLORDER,
    }

    /// <summary>
    /// Level2订阅id
    /// </summary>
    public enum Level2SubscribeId
    {
        //无效
        PACKET_BAD = 0,
        //买队列
        PACKET_ID_PUSH_LEV2_BUYORDER = 0x000027DC,
        //卖队列
        PACKET_ID_PUSH_LEV2_SELLORDER = 0x000027DD,
        //买档
        PACKET_ID_PUSH_REQUEST_LEV2_BUY = 0x000027DA,
        //卖档
        PACKET_ID_PUSH_REQUEST_LEV2_SELL = 0x000027DB,
        //逐笔成交
        PACKET_ID_PUSH_REQUEST_LEV2_ORDER = 0x000027DE,
        //十档500强
        PACKET_ID_PUSH_REQUEST_LEV2_BIDASK500 = 0x000027DF,
        // 108's bid/ask queue board's names for the same pushes.
        BUY_QUEUE = PACKET_ID_PUSH_LEV2_BUYORDER,
        SELL_QUEUE = PACKET_ID_PUSH_LEV2_SELLORDER,
    }
}
