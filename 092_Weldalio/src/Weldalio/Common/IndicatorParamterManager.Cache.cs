namespace Weldalio.Sdk
{
    /// <summary>
    /// Forgetting the parameters read from the users' indicator files (used by Voyager's
    /// McpComponent, which calls it after importing those files): each pack's per-period parameters and
    /// lines are dropped, with the settings the dialogs hold as schemes, so the next ask reads the files again.
    /// </summary>
    public partial class IndicatorParamterManager
    {
        public void ClearCache()
        {
            foreach (var setParamter in DefualtParamterDic.Values)
            {
                setParamter.ParamDic.Clear();
                setParamter.LineInfoDic.Clear();
            }
            _configParamtersDic.Clear();
        }
    }
}
