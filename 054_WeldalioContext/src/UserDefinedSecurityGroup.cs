#region

using System.Linq;
using System.Threading.Tasks;

#endregion

namespace Weldalio.Context
{
    /// <summary>
    /// Membership is checked against a fresh list each time; a null function or a null list means
    /// not contained.
    /// </summary>
    internal class UserDefinedSecurityGroup : IReadOnlySecurityGroup
    {
        private GetSecuritiesFunc _getSecuritiesFunc;

        public UserDefinedSecurityGroup(GetSecuritiesFunc getSecuritiesFunc)
        {
            _getSecuritiesFunc = getSecuritiesFunc;
        }

        public bool Contains(Core.Security security)
        {
            return _getSecuritiesFunc?.Invoke()?.Contains(security) == true;
        }

        /// <summary>
        /// The returned task is already started and runs the membership check on the thread pool.
        /// </summary>
        public Task<bool> ContainsAsync(Core.Security security)
        {
            return Task.Run(() => Contains(security));
        }

        public int Count => _getSecuritiesFunc?.Invoke()?.Count ?? 0;

        /// <summary>
        /// A user's own list stands alone: it has no parent group.
        /// </summary>
        public IReadOnlySecurityGroup Parent => null;

        /// <summary>
        /// Finds the listed security whose code reads as this number.
        /// </summary>
        public bool TryGetSecurity(uint code, out Core.Security security)
        {
            security = _getSecuritiesFunc?.Invoke()?.FirstOrDefault(item => SecurityGroupCode.Is(item, code));
            return security != null;
        }
    }
}
