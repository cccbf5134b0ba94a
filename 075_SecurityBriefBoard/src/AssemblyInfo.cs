using System;
using System.Windows;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows.Markup;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: CLSCompliant(true)]
[assembly: AssemblyTitle("Module.SecurityBriefBoard")]
[assembly: AssemblyDescription("SecurityBriefBoard")]
[assembly: AssemblyProduct("Weldalio.Sdk.Module.SecurityBriefBoard")]
[assembly: AssemblyCompany("Pridevio Weather Technology")]
[assembly: AssemblyCopyright("Copyright © PRIDEVIO 2010 - 2021")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: ComVisible(false)]
