/*
 * Subscribe registers draw-line targets and a JSON push callback under an id and returns an
 * IDisposable handle. Unsubscribe removes cloud ids and returns a string list.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public interface IDrawLineSubscriptionService
    {
        IDisposable Subscribe(string subscribeId, List<DrawLineSubscriptionTarget> targets, Action<JObject> onPush);
        List<string> Unsubscribe(string subscribeId, List<string> cloudIds);
    }
}
