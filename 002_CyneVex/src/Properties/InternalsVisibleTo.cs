using System.Runtime.CompilerServices;

// The tests drive the internal classes and the dialogs' internal members as Form1 does.
[assembly: InternalsVisibleTo("CyneVex.Tests")]
