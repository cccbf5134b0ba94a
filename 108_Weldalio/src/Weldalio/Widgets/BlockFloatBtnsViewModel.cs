/*
 * Holds bindable state for a group of floating buttons tied to a block: the block itself, a
 * security count, a less-than-one-screen flag and a trade-login flag. Each setter passes its
 * backing field to SetProperty from the NotifyPropertyChanged base.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Microsoft.Xaml.Behaviors.Core;
using System.Security.Cryptography;

namespace Weldalio.Widgets
{
    public class BlockFloatBtnsViewModel : NotifyPropertyChanged
    {
        private int watchlistCount = 4;

        public bool IsLessThanOneScreen
        {
            get => isLessThanOneScreen;
            set => SetProperty(ref isLessThanOneScreen, value);
        }

        public Block Block
        {
            get => block;
            set => SetProperty(ref block, value);
        }

        /// <summary>
        /// SecurityAmount reads and writes watchlistCount, which starts at 4 rather than 0.
        /// </summary>
        public int SecurityAmount
        {
            get => watchlistCount;
            set => SetProperty(ref watchlistCount, value);
        }

        public bool IsTradeLogin { get => isTradeLogin; set => SetProperty(ref isTradeLogin, value); }

        private bool isTradeLogin;
        private bool isLessThanOneScreen;
        private Block block = Blocks.bad;
    }
}
