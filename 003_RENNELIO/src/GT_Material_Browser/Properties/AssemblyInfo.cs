using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("GT_Material_Browser.Tests")]
