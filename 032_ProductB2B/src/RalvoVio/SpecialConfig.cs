
/*
 * Sets fixed feature switches and identifiers for this edition. The watch list is version 3 with
 * the online watch list on. Operation server and multi-trade support are on, middle-server news is
 * off, and the QSID is a constant string. Each getter returns a literal and reads no state.
 */
namespace Product.B2B.RalvoVio
{
    internal class SpecialConfig : IConfig
    {
        #region Data Members

        public override WatchListVersion WatchListVersion
        {
            get { return WatchListVersion.V3; }
        }

        public override bool EnableOnlineWatchList
        {
            get { return true; }
        }

        /// <summary>
        /// 旧版名称
        /// </summary>
        public override string OldPragramName
        {
            get
            {
                return "";
            }
        }

        public override bool EnableOperationServer
        {
            get { return true; }
        }

        public override bool Enable_MulitTradeSupport
        {
            get { return true; }
        }

        public override string QSID
        {
            get { return "99"; }
        }

        public override bool EnableMiddleServerNews
        {
            get { return false; }
        }

        #endregion
    }
}
