using System.Collections.Generic;

namespace Weldalio.Context
{
    internal delegate List<Core.Security> GetSecuritiesFunc();
}
