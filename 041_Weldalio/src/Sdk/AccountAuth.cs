/*
 * Plain data holders with public fields for an account authorization record and its nested upload
 * flags.
 */
namespace Weldalio.Sdk
{
    public class AccountAuth
    {
        public int support;
        public int agreement;
        public string jobid;
        public AuthFlag loadflag;
        public string starttime;
        public string endtime;
    }

    public class AuthFlag
    {
        public int isupload;
        public string bigdata;
    }
}
