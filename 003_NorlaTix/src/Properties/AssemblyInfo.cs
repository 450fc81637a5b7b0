using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Enterprise.Tests")]
[assembly: InternalsVisibleTo("Examples")]
