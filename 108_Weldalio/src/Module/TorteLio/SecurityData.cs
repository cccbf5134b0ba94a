/*
 * Declares three small contracts for block strategies. One takes a query string and a
 * StrategryResult, one exposes a read-write SearchControlMode, and one takes chunk info strings
 * with a last update time.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Data;
using Weldalio.Sdk.ModuleModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using security_grid;
using System;
using System.Collections.Generic;
using handler = Client.Core.LoadRequestHandler;

namespace Module.TorteLio
{
    #region submethod

    public interface IBlockStrategySecuritiesSettable
    { 
        void set_query(string msg);
        void set_securities(StrategryResult result);
    }
    public interface IBlockStrategySettable
    {
        SearchControlMode mode { get; set; }
    }
    public interface IBlockStrategyChunkInfo
    {
        void set_chunks_info(List<string> chunks_info, DateTime lasted_update_time);      
    }
    #endregion
}
