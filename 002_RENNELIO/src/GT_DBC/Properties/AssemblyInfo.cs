using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("GT_DBC.Tests")]
