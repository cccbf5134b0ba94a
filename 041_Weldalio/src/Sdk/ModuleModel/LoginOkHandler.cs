using System;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Raised by a login box (ILoginable.LoginSuccess) once the user has signed in.
    /// </summary>
    public delegate void LoginOkHandler(object sender, EventArgs e);
}
