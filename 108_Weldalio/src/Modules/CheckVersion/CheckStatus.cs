/*
 * Declares CheckStatus, covering a version check (start, failed, success), an update (in progress,
 * failed, success) and None. Values follow declaration order from CheckStart at 0 to None at 6. An
 * unset CheckStatus field therefore reads as CheckStart rather than None.
 */
using Autofac;
using Client.Core;
using Client.Core.Common;
using Client.Core.Themes;
using Client.Core.Toolkit;
using Client.Core.Workspaces;
using HttpLibrary;
using Weldalio.Core;
using Weldalio.Sdk;
using module.pushserver;
using couldapp.file;
using System.Windows;
using System.Windows.Threading;
using Client.Core.DependencyInjection;
using Client.Core.Exceptions;
using Client.Core.Log;
using Client.Core.Loading;
using Client.Core.Modules;
using Client.Core.Notice;
using Client.Core.Toolkit.IO;
using Client.Core.Update;
using Client.Core.Update.Entities;
using Weldalio.Sdk.ModuleModel;
using module;
using module.data;
using module.unitrade;
using Module.TradeAdmin;
using Modules.AttractInvestment;
using Modules.Trade.Extend;
using Multilanguage.LanguageMgr;
using Newtonsoft.Json.Linq;
using test.Utils;
using Window_Alignment;
using Modules.QuotationData.Extend.Application;
namespace Modules.CheckVersion
{
    public enum CheckStatus
    {
        CheckStart, CheckFailed, CheckSucess, Updateing, UpdateFailed, UpdateSucess,None
    }
}
