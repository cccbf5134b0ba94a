/*
 * Holds one personal push: the raw data string, app id, log type, push id and key.
 */
using Weldalio.Core.Interfaces.Interface.Models;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;

public class PersonalSubscribePushData : ISubscribeDataBase
{
    public string Data { get; set; }
    public string AppID { get; set; }
    public int LogType { get; set; }
    public string PushID { get; set; }
    public string Key { get; set; }

}
