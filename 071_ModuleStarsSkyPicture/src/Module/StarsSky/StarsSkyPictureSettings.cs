using System.Security.Cryptography;
using System.ComponentModel.Composition;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Module.StarsSky
{ }
