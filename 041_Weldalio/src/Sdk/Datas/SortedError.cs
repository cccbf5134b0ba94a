using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Sdk.Auth;
using Weldalio.Sdk.ApmReport;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;
using Weldalio.Util;
using Newtonsoft.Json;
using System.Windows;
using Google.Protobuf;
using Field = Weldalio.Core.Field;
using Weldalio.Sdk.Biz.Request;
using Weldalio.UI.Controls;
using Weldalio.Sdk.Controls;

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
        // The security grid's names for the same results.
        Success = OK,
        SortedTimeOut = ERROR_OUT_TIME,
        NO_DATA = ERROR_NOT_FOUND,
    }
}
