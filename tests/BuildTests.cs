using Xunit;

namespace Pelmemex.VelnoRia.Tests
{
    public class BuildTests
    {
        [Fact]
        public void Dummy() { Assert.True(true); }
    }
}
