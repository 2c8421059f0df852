using CyneVex.Indicators;
using Xunit;

namespace CyneVex.Tests
{
    public class IndicatorTests
    {
        [Fact]
        public void MovingWindowSumsTheLastValues()
        {
            var window = new MovingWindow { Lookback = 3 };
            Assert.Equal(1, window.Run(1));
            Assert.Equal(3, window.Run(2));
            Assert.Equal(6, window.Run(3));
            Assert.Equal(9, window.Run(4));
        }
    }
}
