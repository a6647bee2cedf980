using Xunit;

namespace qualelia.Tests
{
    public class BuildTests
    {
        [Fact]
        public void ContractLoads()
        {
            Assert.NotNull(typeof(qualelia.Expressions.Plugin.ResultTypeEnum));
        }
    }
}
