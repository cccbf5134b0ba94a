/*
 * Shared view model that holds the current security and page and raises PropertyChanged only when
 * either value actually changes. Instance creates one object lazily on first access, though the
 * public constructor still allows separate instances.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Weldalio.Core;
using Weldalio.Sdk;

namespace Product.B2B
{
    /// <summary>
    /// 交易组件可见性和状态模型
    /// </summary>
    public class VeldaFenVisibleModel : INotifyPropertyChanged
    {
        public VeldaFenVisibleModel() { }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public static VeldaFenVisibleModel Instance => _instance.Value;
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance once, even when several threads
        /// reach it first at the same time.
        /// </summary>
        private static readonly Lazy<VeldaFenVisibleModel> _instance = new Lazy<VeldaFenVisibleModel>();

        /// <summary>
        /// Starts as Security.BadSecurity rather than null, so readers get a bad-security value
        /// until one is set; CurrentPage starts as null.
        /// </summary>
        private Security security = Security.BadSecurity;
        public Security CurrentSecurity
        {
            set
            {
                if (security == value)
                    return;
                security = value;

                NotifyPropertyChanged();
            }
            get
            {
                return security;
            }
        }

        private string currentPage;
        public string CurrentPage
        {
            set
            {
                if (currentPage == value)
                    return;
                currentPage = value;
                NotifyPropertyChanged();
            }
            get
            {
                return currentPage;
            }
        }
    }
}
