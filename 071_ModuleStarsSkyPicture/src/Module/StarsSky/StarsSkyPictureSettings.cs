using System.Security.Cryptography;
using System.ComponentModel.Composition;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.DrawingGroup;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.Experimental;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.JsonModel;
using Weldalio.Sdk.JsonModel.Datasource;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Module.StarsSky
{ }
