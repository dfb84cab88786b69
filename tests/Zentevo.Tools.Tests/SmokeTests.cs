using Xunit;
using Zentevo.Tools.PDA;

namespace Zentevo.Tools.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Platform()
        {
            Device.Settings();
            Assert.Equal("PocketPC", Core.PlatformName);
            WaitCursor.Show(); WaitCursor.Hide();
        }
    }
}
