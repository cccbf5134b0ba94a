using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Sdk.Warn;

namespace Weldalio.Interface.Rpc
{
    /// <summary>
    /// The stock alerts as the grids, chart lines and alert dialogs reach them: the alert window,
    /// the alert list, the triggered results and the bell of a security.
    /// </summary>
    public interface IWarnManagerService
    {
        /// <summary>A result was triggered; the argument names the security and the bell to show.</summary>
        event Action<AlertEventArgsDto> ResultTriggered;

        /// <summary>A security's bell changed (flashing, on, off).</summary>
        event Action<AlertEventArgsDto> AlertFlashingTriggered;

        /// <summary>Opens the alert window on the page the argument asks for.</summary>
        void ShowWarnWindow(OpenWarnWindowArg arg);

        /// <summary>The bell of a security; without withFlashing a flashing bell reports as on.</summary>
        ImageType GetBellStatusSync(bool withFlashing, SecurityDto security);

        /// <summary>The alerts of the given kind (local, cloud or all).</summary>
        Task<List<WarnDataDto>> GetWarnDataListAsync(WarnType type);

        Task<Flight.Base.ResultInfo> AddNewWarn(WarnDataDto warnData, ImageType type);

        /// <summary>Saves an edited alert in place of the one with its WarnId.</summary>
        Task<Flight.Base.ResultInfo> UpdateWarnData(WarnDataDto warnData);

        /// <summary>The triggered results of the given kind, newest first.</summary>
        List<ResultDataDto> GetWarnResultDataList(WarnType type);

        /// <summary>Saves the alerts, the results and their read marks.</summary>
        void SaveResultDataListToJson();

        /// <summary>The touch modes last chosen, which a new alert starts with.</summary>
        Dictionary<WarnMode, bool> GetLastWarnModelMap();
    }
}
