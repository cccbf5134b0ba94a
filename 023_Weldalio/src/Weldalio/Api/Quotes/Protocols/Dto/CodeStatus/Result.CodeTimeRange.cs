/*
 * Holds a begin and end time pair for a code as two long values, stored as given with nothing
 * relating one to the other.
 */
using Weldalio.Core;
using Weldalio.Core.Helpers;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.DataModel.Business;

namespace Weldalio.Api.Quotes.Protocols.Dto.CodeStatus
{
    class CodeTimeRange : ICodeTimeRange
    {
        public long BeginTime { get; set; }
        public long EndTime { get; set; }
    }
}
