using System.Reflection;

[assembly: AssemblyTitle("GaldaTro")]
[assembly: AssemblyProduct("GaldaTro")]
[assembly: AssemblyVersion(GaldaTro.VersionInfo.AssemblyNumber)]
[assembly: AssemblyFileVersion(GaldaTro.VersionInfo.AssemblyNumber)]
