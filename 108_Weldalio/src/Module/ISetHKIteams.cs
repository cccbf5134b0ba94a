/*
 * Declares ISetHKIteams, a contract for objects holding two observable collections of HKSeatsItem,
 * MRIteams and MCIteams, plus a list of strings, IndexList. All three have public getters and
 * setters, so implementers may have whole collections replaced.
 */
using Weldalio.Core;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace module
{
    #region submethod
    public interface ISetHKIteams
    {
        ObservableCollection<HKSeatsItem> MRIteams { get; set; }
        ObservableCollection<HKSeatsItem> MCIteams { get; set; }
        List<string> IndexList { get; set; }
    }
    #endregion

   
}
