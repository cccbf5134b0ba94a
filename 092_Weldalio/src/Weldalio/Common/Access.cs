/*
 * Plain data shapes for the login response that OperationWeb's AccessToken setter deserializes: a
 * token and its type, plus nested profile and motto objects.
 */
namespace Weldalio.Common
{


    public class Access
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public Profile profile { get; set; }
        public Motto motto { get; set; }
    }

    public class Motto
    {
        public string content { get; set; }
        public string person { get; set; }
    }

    public class Profile
    {
        public string user_group { get; set; }
        public int sum_days { get; set; }
    }
}
