/*
 * Holds auto-imported security rows for binding: RequestData awaits the shared data source's fetch
 * and replaces the whole collection through the property setter rather than editing it in place.
 */
using System;
using System.Collections.Generic;
using Weldalio.Sdk;
using Weldalio.Sdk.AutoImportWatchList;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

namespace Weldalio.Widgets.B2B
{
    public class AutoDataSource : NotifyPropertyChanged
    {
        ObservableCollection<AutoImportSecurityData> autoImportDatas;
        public ObservableCollection<AutoImportSecurityData> AutoImportDatas
        {
            get
            {
                return autoImportDatas;
            }
            set
            {
                // Going through SetProperty lets listeners of this property learn that the
                // collection was swapped.
                SetProperty(ref autoImportDatas, value);
            }
        }

        public async Task RequestData()
        {
            // AutoImportDatas stays null until the first call finishes.
            IEnumerable<AutoImportSecurityData> autoImprotSecurityData = await ProgramsUsersSecuritiesDataSource.GetDataFunc();
            AutoImportDatas = new ObservableCollection<AutoImportSecurityData>(autoImprotSecurityData);
        }
    }
}
