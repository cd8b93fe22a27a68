/*
 * Checks that CorrelationNew's two Correlate overloads find the horizontal and vertical shift that
 * maps x onto y. The first overload returns r; the second takes a threshold and returns a bool.
 * The shifts come back through ref. A last test checks the noise array lengths.
 */
using Xunit;

namespace LongChat.Tests
{
    public class SignalTests
    {
        private static readonly int[] x = { 3, -4, 6, -1, -7, 2, 5, -3, 0, 4 };

        [Fact]
        public void ShiftSearches_FindAPositiveHorizontalWithANegativeVerticalShift()
        {
            // y[i + 1] - 1 == x[i]: the match needs shift +1 across and -1 up.
            int[] y = { 9, 4, -3, 7, 0, -6, 3, 6, -2, 1 };
            // Start values for the search; each call overwrites them with the shifts it found.
            int horizontal = 1, vertical = 1;

            double r = new CorrelationNew(1, 7).Correlate(x, y, ref horizontal, ref vertical);

            // An exact match at shift +1, -1 gives r = 1.0 to six decimals.
            Assert.Equal(1.0, r, 6);
            Assert.Equal(new[] { 1, -1 }, new[] { horizontal, vertical });

            // Reset, because the first call wrote its result into both variables.
            horizontal = 1; vertical = 1;
            double threshold = 0.99;
            Assert.True(new CorrelationNew(1, 7).Correlate(x, y, ref horizontal, ref vertical, ref threshold));
            Assert.Equal(new[] { 1, -1 }, new[] { horizontal, vertical });
        }

        [Fact]
        public void ShiftSearches_PassOverShiftsThatLeaveY()
        {
            // y[i - 1] == x[i]; with the window up to the last element, shift +1 would leave y.
            int[] y = { -4, 6, -1, -7, 2, 5, -3, 0, 4, 8 };
            // Vertical starts at 0 here, since this y has no offset.
            int horizontal = 1, vertical = 0;

            double r = new CorrelationNew(1, 9).Correlate(x, y, ref horizontal, ref vertical);

            Assert.Equal(1.0, r, 6);
            Assert.Equal(-1, horizontal);

            horizontal = 1; vertical = 0;
            double threshold = 0.99;
            // The threshold form must pass over the same out-of-range shift and settle on -1.
            Assert.True(new CorrelationNew(1, 9).Correlate(x, y, ref horizontal, ref vertical, ref threshold));
            Assert.Equal(-1, horizontal);
        }

        [Fact]
        public void UpsampledNoise_HasItsDocumentedLength()
        {
            // Asserted lengths: Noise(3, 4, …) gives 3 × 4 = 12, while NoiseNew(7, 4, …) gives 7,
            // not 7 × 4.
            Assert.Equal(12, new Noise(3, 4, 0, 0).noiseArray.Length);
            Assert.Equal(7, new NoiseNew(7, 4, 0, 1).noiseArray.Length);
        }
    }
}
