/*
 * Checks Reed-Solomon over GF(16): a 13-symbol block of 7 data and 6 parity symbols has symbols
 * flipped, then must decode back or fail.
 */
using Xunit;

namespace LongChat.Tests
{
    public class ReedSolomonTests
    {
        // GF(16) with x^4 + x + 1, as FormMain sets it for 4 bits a symbol.
        private readonly GenericGF field = new GenericGF(0x13, 16, 1);

        private int[] Codeword()
        {
            // Seven data symbols in 0..15, then six zeros that Encode(block, 6) fills with parity.
            int[] block = { 4, 8, 6, 5, 6, 12, 6, 0, 0, 0, 0, 0, 0 };
            new ReedSolomonEncoder(field).Encode(block, 6);
            return block;
        }

        [Fact]
        public void ThreeWrongSymbols_AreCorrected()
        {
            int[] sent = Codeword();
            int[] received = (int[])sent.Clone();
            received[0] ^= 9;
            received[5] ^= 1;
            received[11] ^= 15;

            // Six parity symbols mend up to three wrong symbols; Decode repairs received in place
            // and returns true.
            Assert.True(new ReedSolomonDecoder(field).Decode(received, 6));
            Assert.Equal(sent, received);
        }

        [Fact]
        public void MoreWrongSymbolsThanParityMends_IsNotDecoded()
        {
            int[] received = Codeword();
            received[0] ^= 9;
            received[2] ^= 3;
            received[5] ^= 1;
            received[8] ^= 7;
            received[11] ^= 15;

            // Five wrong symbols exceed that limit, and for this pattern Decode returns false.
            Assert.False(new ReedSolomonDecoder(field).Decode(received, 6));
        }
    }
}
