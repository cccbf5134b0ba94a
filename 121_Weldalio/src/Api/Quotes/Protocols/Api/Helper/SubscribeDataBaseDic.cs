/*
 * A string-keyed map of ISubscribeDataBase entries with no extra members.
 */
using Weldalio.Core.Interfaces.Interface.Models;

namespace Weldalio.Api.Quotes.Protocols.Api.Helper;

internal class SubscribeDataBaseDic : Dictionary<string, ISubscribeDataBase>
{
}
