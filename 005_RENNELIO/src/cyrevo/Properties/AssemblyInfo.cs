using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("cyrevo.Tests")]
