/*
 * Abstract base for trade view models that copies the current lock and account state from
 * IntradeState.Current when it is built. It exposes that state as properties that raise change
 * notifications. Alongside it sit small EventArgs types, each carrying one read-only value fixed
 * by its constructor.
 */
using Weldalio.Sdk;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using Weldalio.Core;

namespace Product.B2B
{
    public abstract class VeldaFenBaseModel : NotifyPropertyChanged
    {
        /// <summary>
        /// The values are a snapshot taken at construction and do not follow IntradeState
        /// afterwards unless they are set. EnableTradeConfirm is not read from the state and starts
        /// as false.
        /// </summary>
        public VeldaFenBaseModel()
        {
            VeldaFenLockStatusArgs lockArgs = IntradeState.Current.LockStatusArgs;
            // Both args objects are read from IntradeState.Current with no null check, so that
            // state must be set up before any model is created.
            VeldaFenAccountChangedArgs accountArgs = IntradeState.Current.AccountChangedArgs;

            IsLock = lockArgs.IsLock;
            IsSensitiveHide = lockArgs.IsSensitiveHide;
            IsNormalTradeAccount = lockArgs.IsNormalTradeAccount;
            IsLogin = accountArgs.IsLogin;
            Account = accountArgs.Account;
        }

        bool isLock;
        public bool IsLock
        {
            get { return isLock; }
            // Setters assign and notify without comparing with the old value, so setting the same
            // value again still raises PropertyChanged.
            set
            {
                isLock = value;
                NotifyPropertyChanged();
            }
        }

        bool enableTradeConfirm;
        public bool EnableTradeConfirm
        {
            get { return enableTradeConfirm; }
            set
            {
                enableTradeConfirm = value;
                NotifyPropertyChanged();
            }
        }

        bool isLogin;
        public bool IsLogin
        {
            get { return isLogin; }
            set
            {
                isLogin = value;
                NotifyPropertyChanged();
            }
        }


        bool isSensitiveHide;
        public bool IsSensitiveHide
        {
            get { return isSensitiveHide; }
            set
            {
                isSensitiveHide = value;
                NotifyPropertyChanged();
            }
        }

        bool isNormalTradeAccount;
        public bool IsNormalTradeAccount
        {
            get { return isNormalTradeAccount; }
            set
            {
                isNormalTradeAccount = value;
                NotifyPropertyChanged();
            }
        }

        string account;
        public string Account
        {
            get { return account; }
            set
            {
                account = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, for example IsLock from its
        /// setter, and passes it on to the base OnPropertyChanged.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(propertyName);
        }
    }

    public class HideSensitiveInfoChangedEventArgs : EventArgs
    {
        public HideSensitiveInfoChangedEventArgs(bool isSensitiveHide)
        {
            IsSensitiveHide = isSensitiveHide;
        }

        public bool IsSensitiveHide { get; }
    }

    public class LoginStateChangedEventArgs : EventArgs
    {
        public LoginStateChangedEventArgs(bool isLogin)
        {
            this.IsLogin = isLogin;
        }

        public bool IsLogin { get; }

    }

    public class LockChangedEventArgs : EventArgs
    {
        public LockChangedEventArgs(bool isLock)
        {
            this.IsLock = isLock;
        }

        public bool IsLock { get; }

    }

    public class AccountChangedEventArgs : EventArgs
    {
        public AccountChangedEventArgs(string account)
        {
            this.Account = account;
        }

        public string Account { get; }

    }

    public class StrongRefreshedEventArgs : EventArgs
    {
        public StrongRefreshedEventArgs(bool force)
        {
            Force = force;
        }

        public bool Force { get; }
    }
}
