/*
 * Plain data holder for a watch-list user's Accout, Password, BranchID and Phone strings.
 */
namespace Product.B2B
{
    public class WatchListUserInfo
    {
        public string Accout {
            get;
            set;
        }

        public string Password {
            get;
            set;
        }

        public string BranchID {
            get;
            set;
        }

        public string Phone {
            get;
            set;
        }
    }
}
