using Xunit;

namespace vdTests
{
    public class BuildTests
    {
        [Fact]
        public void ScrollableControlStartUpStaysTrue()
        {
            vdScrollableControl.Dump.StartUp = false;
            Assert.True(vdScrollableControl.Dump.StartUp);
        }
    }
}
