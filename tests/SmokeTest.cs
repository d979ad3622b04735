using Xunit;
namespace Telerik.CommonInstaller.Tests
{
    public class SmokeTest
    {
        [Fact]
        public void Runs() { Assert.NotNull(new Telerik.OperationFramework.OperationManager()); }
    }
}
