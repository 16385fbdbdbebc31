using System.Reflection;

// VersionAplicacion.Visible lee esta versión del ensamblado.
[assembly: AssemblyTitle("FacturacionWindows")]
[assembly: AssemblyVersion(FacturacionWindows.VersionAplicacion.Numero)]
[assembly: AssemblyFileVersion(FacturacionWindows.VersionAplicacion.Numero)]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("FacturacionWindows.Tests")]
