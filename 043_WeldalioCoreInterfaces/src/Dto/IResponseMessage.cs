/*
 * Pairs a read-only IResponseHeader with an IResponseBody. AddResponses takes a batch of IResponse
 * items, and ForEach takes an Action over IResponse. The explicit public modifiers on these
 * members are allowed in interfaces from C# 8 onward.
 */
using System;
using Weldalio.Core.Interfaces.Response;

namespace Weldalio.Core.Interfaces.Dto
{
    public interface IResponseMessage
    {
        IResponseHeader Header { get; }

        IResponseBody Body { get; }

        public void AddResponses(System.Collections.Generic.IEnumerable<IResponse> responses);

        public void ForEach(Action<IResponse> action);
    }
}
