/*
 * Hides the auto-login choice once the base constructor has built the login content.
 */
namespace Product.B2B.NormeVik;

using System.Windows;
using Weldalio.Sdk.ModuleModel;

internal class Level2LoginContentSpecial : Level2LoginContent {
    public Level2LoginContentSpecial() : base() {
        this.loginByAutoCmbItem.Visibility = Visibility.Collapsed;
    }
}
