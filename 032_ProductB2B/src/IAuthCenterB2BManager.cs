using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core.Auth.V1;

namespace Product.B2B
{
    public interface IAuthCenterB2BManager
    {
        Task<AuthTokenV1> AuthAsync(AuthLoginTokenV1 loginToken);

        WeituoHelper Helper { get; set; }

        List<AuthCenterItemB2B> AuthCenterUrlList { get; set; }
    }
}
