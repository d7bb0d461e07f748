/*
 * Makes xUnit share one StandInServer among all classes in the Server collection.
 */
using Xunit;

namespace SydeZo.Tests
{
    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<StandInServer>
    {
    }
}
