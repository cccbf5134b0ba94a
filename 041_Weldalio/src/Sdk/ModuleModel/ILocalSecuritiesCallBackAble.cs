namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Holds the callback used for local securities.
    /// </summary>
    public interface ILocalSecuritiesCallBackAble
    {
        /// <summary>
        /// Both readable and settable.
        /// </summary>
        LocalSecuritesCallBackDelegate localCallBack { get; set; }
    }
}
