using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Weldalio.Tests.Controls
{
    /// <summary>Answers the named interface methods; the code under test calls no others.</summary>
    internal class Answering<T> : RealProxy
    {
        private readonly Dictionary<string, Func<object[], object>> _answers;
        public Answering(Dictionary<string, Func<object[], object>> answers) : base(typeof(T)) => _answers = answers;
        public T Object => (T)GetTransparentProxy();
        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            return new ReturnMessage(_answers[call.MethodName](call.Args), null, 0, call.LogicalCallContext, call);
        }
    }

    /// <summary>A table's requests that hand out only the given quote server requests.</summary>
    internal static class Requests
    {
        public static Weldalio.Table.IRequestService Of(Weldalio.Table.IRequestInterface requestInterface) =>
            new Answering<Weldalio.Table.IRequestService>(new Dictionary<string, Func<object[], object>>
            {
                ["get_RequestInterface"] = _ => requestInterface,
            }).Object;
    }
}
