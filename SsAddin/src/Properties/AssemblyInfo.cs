using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("Mail Filter")]
[assembly: AssemblyDescription("Files mail into folders by per-account rules.")]
[assembly: AssemblyCompany("Example Works")]
[assembly: AssemblyProduct("Mail Filter")]
[assembly: AssemblyCopyright("Copyright © Example Works")]
[assembly: ComVisible(false)]
[assembly: InternalsVisibleTo("Addin.Tests")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
