using System.Runtime.CompilerServices;

// The tests reach the snap-in's internal nodes and forms.
[assembly: InternalsVisibleTo("ApedDataManager.Tests")]
