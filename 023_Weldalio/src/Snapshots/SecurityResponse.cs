/*
 * Pairs a Security with another IResponse and passes InstanceID reads and writes and IsBad on to
 * that wrapped response. SetInnerResponse can swap the wrapped response later, and those members
 * then follow the new one, so it must be non-null before they are used.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Response;

namespace Snapshots {
    internal class SecurityResponse : IResponse {
        private IResponse _innerResponse;
        private readonly Security _security;

        public SecurityResponse(Security security, IResponse source) {
            SetInnerResponse(source);
            _security = security;
        }

        public IResponse GetInnerResponse() => _innerResponse;
        public void SetInnerResponse(IResponse response) => _innerResponse = response;
        public Security GetSecurity() => _security;

        public int InstanceID {
            get => GetInnerResponse().InstanceID;
            set => GetInnerResponse().InstanceID = value;
        }

        public bool IsBad => GetInnerResponse().IsBad;
    }
}
