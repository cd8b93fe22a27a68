using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using NAudio.Wave;

namespace LongChat
{
    /// <summary>
    /// The transmit half of the modem, the counterpart of DeModulator. Text becomes 7-bit
    /// characters, least significant bit first, cut into symbols of bitsPerSymbol bits whose first
    /// bit is the most significant. A block is a three-chirp preamble followed by dataOnlyBL data
    /// symbols, the checksum symbol when Global.Setup.isCheckSum is set, and 6 Reed-Solomon
    /// parity symbols; each symbol is 100 silent samples and one rotated up or down chirp.
    /// </summary>
    class Modulator
    {
        private const int parityLength = 6;
        private const int gapLength = 100;
        private const double amplitude = 16000;

        public short[] audioBlock;

        private readonly Chirps myChirps;
        private readonly int bitsPerSymbol;
        private readonly int dataOnlyBL;

        public Modulator(Chirps _myChirps, int _bitsPerSymbol, int _dataOnlyBL)
        {
            myChirps = _myChirps;
            bitsPerSymbol = _bitsPerSymbol;
            dataOnlyBL = _dataOnlyBL;
        }

        /// <summary>
        /// Each block carries the whole characters that fit in its data symbols; silence of one
        /// preamble chirp's length stands before and after every block, so the receiver's
        /// preamble search starts afresh.
        /// </summary>
        public void CreateBlockAudio(string text)
        {
            int charsPerBlock = dataOnlyBL * bitsPerSymbol / 7;
            GenericGF field = new GenericGF(Global.PrimPoly, 1 << bitsPerSymbol, 1);
            ReedSolomonEncoder encoder = new ReedSolomonEncoder(field);
            short[] silence = new short[myChirps.chirpLengthPA];
            short[] gap = new short[gapLength];
            short[] preamble = ToSamples(myChirps.upChirpPaTx).Concat(gap)
                .Concat(ToSamples(myChirps.downChirpPaTx)).Concat(gap)
                .Concat(ToSamples(myChirps.upChirpPaTx)).ToArray();
            List<short> result = new List<short>();
            for (int start = 0; start < text.Length; start += charsPerBlock)
            {
                int[] data = TextToSymbols(text.Substring(start, Math.Min(charsPerBlock, text.Length - start)));
                int checkSumLength = Global.Setup.isCheckSum ? 1 : 0;
                int[] block = new int[dataOnlyBL + checkSumLength + parityLength];
                Array.Copy(data, block, data.Length);
                if (Global.Setup.isCheckSum)
                {
                    block[dataOnlyBL] = block.Take(dataOnlyBL).Aggregate(0, (a, b) => a ^ b);
                }
                encoder.Encode(block, parityLength);
                result.AddRange(silence);
                result.AddRange(preamble);
                result.AddRange(SymbolsToAudio(block));
                result.AddRange(silence);
            }
            audioBlock = result.ToArray();
        }

        /// <summary>
        /// The text's symbol chirps alone, with no preamble, checksum or parity.
        /// </summary>
        public void CreateSymbolAudio(string text)
        {
            audioBlock = SymbolsToAudio(TextToSymbols(text));
        }

        /// <summary>
        /// With no file name, plays audioBlock on the sound card and returns once it has been
        /// played; otherwise writes it to that WAV file.
        /// </summary>
        public void PlayAudio(string wavFilename)
        {
            WaveFormat format = new WaveFormat(myChirps.sampleRate, 16, 1);
            if (wavFilename != null)
            {
                using (WaveFileWriter writer = new WaveFileWriter(wavFilename, format))
                {
                    writer.WriteSamples(audioBlock, 0, audioBlock.Length);
                }
                return;
            }
            byte[] bytes = new byte[audioBlock.Length * 2];
            Buffer.BlockCopy(audioBlock, 0, bytes, 0, bytes.Length);
            using (WaveOut waveOut = new WaveOut())
            {
                waveOut.Init(new RawSourceWaveStream(new MemoryStream(bytes), format));
                waveOut.Play();
                while (waveOut.PlaybackState == PlaybackState.Playing)
                {
                    Thread.Sleep(10);
                }
            }
        }

        private int[] TextToSymbols(string text)
        {
            BitArray characters = new BitArray(Encoding.ASCII.GetBytes(text));
            int bitCount = text.Length * 7;
            int[] symbols = new int[(bitCount + bitsPerSymbol - 1) / bitsPerSymbol];
            for (int bit = 0; bit < bitCount; bit++)
            {
                // Bit 7 of each byte is skipped: 7 bits a character.
                if (characters[bit / 7 * 8 + bit % 7])
                {
                    symbols[bit / bitsPerSymbol] |= 1 << (bitsPerSymbol - 1 - bit % bitsPerSymbol);
                }
            }
            return symbols;
        }

        /// <summary>
        /// A symbol below half the alphabet is an up chirp, else a down chirp, rotated by
        /// (value mod half) steps of chirpLength / half samples.
        /// </summary>
        private short[] SymbolsToAudio(int[] symbols)
        {
            int half = 1 << (bitsPerSymbol - 1);
            int chirpLength = myChirps.upChirpSymTx.Length;
            int subLen = chirpLength / half;
            short[] audio = new short[symbols.Length * (gapLength + chirpLength)];
            for (int s = 0; s < symbols.Length; s++)
            {
                double[] chirp = symbols[s] < half ? myChirps.upChirpSymTx : myChirps.downChirpSymTx;
                int offset = symbols[s] % half * subLen;
                for (int i = 0; i < chirpLength; i++)
                {
                    audio[s * (gapLength + chirpLength) + gapLength + i] = (short)(amplitude * chirp[(i + offset) % chirpLength]);
                }
            }
            return audio;
        }

        private static short[] ToSamples(double[] chirp)
        {
            return chirp.Select(x => (short)(amplitude * x)).ToArray();
        }
    }
}
