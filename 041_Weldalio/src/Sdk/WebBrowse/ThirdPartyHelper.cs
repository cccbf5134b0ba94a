using Weldalio.UI.Controls;
using System.Windows;
using SHDocVw;
using Microsoft.Win32;
using Weldalio.Core;
using Weldalio.UI;

namespace Weldalio.Sdk.WebBrowse
{
}
