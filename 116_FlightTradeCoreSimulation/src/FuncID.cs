/*
 * Holds the numeric function IDs used to tag each request type: login, queries for funds,
 * positions, orders, trades, contracts and rates, sending and cancelling orders, and bank
 * transfers. All members are static fields, so no instance is needed.
 */
using Newtonsoft.Json;

namespace Flight.TradeCore.Simulation
{
    class FuncID
    {
        public FuncID() { }

        /// <summary>
        /// The fields are static but not readonly, so an assignment anywhere changes the ID for
        /// every later reader.
        /// </summary>
        public static int FID_LOGIN = 10000;            //请求登录
        public static int FID_QRYASSET = 10002;         //资金查询
        public static int FID_QRYPOSITION = 10003;      //持仓查询
        public static int FID_QRYORDER = 10004;         //委托查询
        public static int FID_QRYTRADE = 10005;         //成交查询
        public static int FID_QRYCONTRACT = 10006;      //合约查询
        public static int FID_QRYMARGINRATE = 10007;    //保证金率
        public static int FID_QRYCOMMISIONRATE = 1008;  //手续费率
        public static int FID_SENDORDER = 10010;        //下单
        public static int FID_CANCELORDER = 10011;      //撤单
        public static int FID_QRYBANK = 10020;          //银行卡
        public static int FID_QRYTRANSFER = 10021;      //转帐
        public static int FID_QRYBANKBALANCE = 10022;   //查询银行账户余额
        public static int FID_BANKTOBROKER = 10023;     //转入
        public static int FID_BROKERTOBANK = 10024;     //转出
    }
}
