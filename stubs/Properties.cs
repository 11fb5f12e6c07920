// Lets the tests reach the stand-in host's own state, such as the paid switch of the store.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("PuzzleGameDemo.Tests")]
