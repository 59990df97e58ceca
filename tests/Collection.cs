using Xunit;

/// <summary>All tests that drive the program share one main window, one at a time.</summary>
[CollectionDefinition("viewer")]
public class ViewerCollection : ICollectionFixture<Viewer>
{
}
