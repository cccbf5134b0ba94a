using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.DataModel.DataBusinessPush;
using Weldalio.Core.DataModel.DataEnum;
using Weldalio.Core.Interfaces;
using Weldalio.Sdk.Auth;
using Weldalio.Sdk.ApmReport;
using Weldalio.Sdk.Auth.Correspondent;
using Weldalio.Sdk.Auth.Service;
using Weldalio.Sdk.Business.Description;
using Weldalio.Sdk.Business.Request;
using Weldalio.Sdk.Business.Upload;
using Weldalio.Sdk.Business.Util;
using Weldalio.Sdk.DataManager;
using Weldalio.Sdk.DataReceiver;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Misc.Strategy.Stock;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.NetBussiness;
using Weldalio.Sdk.ProtobufDefine;
using Weldalio.Sdk.Settings;
using Weldalio.Sdk.Settings.Misc;
using Weldalio.Sdk.Stock;
using Weldalio.Sdk.TransactionHistroy;
using Weldalio.Sdk.WindowsManager;
using Weldalio.Sdk.Windows.Windows;
using Weldalio.Table.BaseModel;
using Weldalio.Util;
using Weldalio.Util.NetUtility;
using Weldalio.Util.NinjaUtility;
using Weldalio.Util.Profile;
using LightweightJsonConverter;
using NetBusinessDemo.Trade.Model;
using Newtonsoft.Json;
using System.Windows;
using Google.Protobuf;
using Field = Weldalio.Core.Field;
using StockLedgerFlag = Weldalio.Core.DataModel.StockLedgerFlag;
using Weldalio.Sdk.Biz.Request;
using Weldalio.Util.TidMgr;
using Weldalio.Sdk.P2P;
using Weldalio.Util.NetUtility.ZipUtility;
using Weldalio.Sdk.HotData;
using Weldalio.Core.Enum;
using Weldalio.UI.Controls;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel.SortModel;

namespace Weldalio.Sdk.Datas
{
    /// <summary>
    /// Result of sort lookup: OK, timed out, or not found.
    /// </summary>
    public enum SortedError
    {
        /// <summary>
        /// OK is the only success value.
        /// </summary>
        OK,
        ERROR_OUT_TIME,
        ERROR_NOT_FOUND,
    }
}
