using System.Reflection;
using System.Runtime.InteropServices;

// アセンブリに関する一般情報
[assembly: AssemblyTitle("どこでも発車ベル")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyProduct("どこでも発車ベル")]
[assembly: AssemblyCopyright("Copyright (C) どこでも発車ベル開発者")]
[assembly: ComVisible(false)]

[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
