using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("Telerik.Windows.Controls.Core")]
[assembly: InternalsVisibleTo("Telerik.Windows.Controls.UI")]
[assembly: InternalsVisibleTo("Controls.Tests")]
