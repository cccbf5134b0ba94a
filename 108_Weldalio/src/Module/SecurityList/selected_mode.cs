/*
 * Declares selected_mode with normal, first and last, numbered 0, 1 and 2 in declaration order, so
 * normal is the value of an unset field. Only the enum is defined here, with no behaviour
 * attached.
 */
using Client.Core.Themes;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using module;
using module.consts;
using module.market;
using Module.TorteLio;
using security_list;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using module.data;
using module.unitrade;
using Weldalio.Sdk.Command;
using Module.SecurityGrid.DataGridImp;
using Autofac;
using Modules.AttractInvestment;
using Client.Core;
using Client.Core.Common;
using Client.Core.Workspaces;
using Client.Infomine;
using module.data.serverData2;
using System.Windows.Media.Animation;
using Module.SecurityGrid;
using module.unitrade.StrategryEntity;
using Weldalio.Sdk.Config;
using Module.SecurityGroupHelper;

namespace Module.SecurityList
{
    #region submethod
    public enum selected_mode	
    {
        normal,
        first,
        last,
    }
    #endregion
}
