using System.Runtime.CompilerServices;

// The tests reach SampleProject and CellNames, which are internal.
[assembly: InternalsVisibleTo("RasonExceltest.Tests")]
