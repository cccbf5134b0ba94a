/*
 * Presents the recently browsed securities held by UserConfig.Current as a user-defined block.
 * Adds, deletes and replacements are forwarded to it, and the list is read straight from it.
 * Listeners to OnRecentSecurityChanged are served by one handler attached to
 * UserConfig.recent_changed.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Internals;
using Weldalio.Util;
using System;
using System.Collections.Generic;

namespace Weldalio.Context
{
    internal class RecentSecurityManager : Singleton<RecentSecurityManager>, IRecentSecurityManager, IUserDefinedBlock
    {
        public RecentSecurityManager()
        {
            SecurityGroup = new UserDefinedSecurityGroup(GetSecurities);
        }

        /// <summary>
        /// Read on every access, so each call goes to whatever UserConfig.Current is at that
        /// moment.
        /// </summary>
        private static UserConfig _userConfig => UserConfig.Current;

        public Block Block => Blocks.my_recent;
        public IReadOnlySecurityGroup SecurityGroup { get; private set; }

        public List<Security> GetSecurities()
        {
            return _userConfig.securities;
        }

        private event Action _onRecentSecurityChanged;
        private void OnRecentChanged(object sender, EventArgs e)
        {
            _onRecentSecurityChanged?.Invoke();
        }

        public event Action SecurityListChanged;
        /// <summary>
        /// The UserConfig handler is attached when the first listener subscribes and detached when
        /// the last one leaves, so UserConfig holds no reference to this manager while nobody
        /// listens.
        /// </summary>
        public event Action OnRecentSecurityChanged
        {
            add
            {
                if (_onRecentSecurityChanged == null)
                {
                    _userConfig.recent_changed += OnRecentChanged;
                }
                _onRecentSecurityChanged += value;
            }
            remove
            {
                _onRecentSecurityChanged -= value;
                if (_onRecentSecurityChanged == null)
                {
                    _userConfig.recent_changed -= OnRecentChanged;
                }
            }
        }

        public void AddRecentSecurity(Security security)
        {
            _userConfig.add_recent_browser_security(security);
        }
        public void DeleteRecentSecurity(Security security)
        {
            _userConfig.del_recent_browser_security(security);
        }
        public void UpdateRecentSecurity(Security preSecurity, Security security)
        {
            _userConfig.update_recent_browser_security(preSecurity, security);
        }

        public IReadOnlyList<Security> Securities => _userConfig.securities;
    }
}
