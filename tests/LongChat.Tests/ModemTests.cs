/*
 * Round-trip tests for the modem. A Modulator turns text into audio samples. Receive feeds those
 * samples in chunks into a ShortFifo and steps a DeModulator through preamble search, symbol
 * correlation and block read-out. The tests then compare the decoded text, the checksums and the
 * decode flag. Each test starts from a fresh Global built without a settings file, and PrimPoly is
 * set before any modem object is made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NAudio.Wave;
using Xunit;

namespace LongChat.Tests
{
    /// <summary>
    /// Drives the modem the way FormMain joins it: Modulator audio is written into the ShortFifo
    /// as wi_DataAvailable does, and drained through the DeModulator as AcqusitionMethod does.
    /// </summary>
    public class ModemTests
    {
        /// <summary>
        /// Thirteen characters with the newline; the first test expects four blocks, the last
        /// padded with zero characters that the asserts trim off.
        /// </summary>
        private const string text = "CQ CQ PA3XYZ\n";

        public ModemTests()
        {
            // Without the file, new Global() takes its defaults instead of values saved by another
            // test.
            File.Delete(Global.SetupFileName);
            // xUnit builds a new ModemTests for every test, so this reset undoes the chirpRate or
            // isCheckSum changes a previous test made.
            new Global();
            Global.PrimPoly = 0x13;   // FormMain's value for 4 bits a symbol
        }

        private static Chirps NewChirps()
        {
            return new Chirps(Global.Setup.sampleRate, Global.Setup.chirpRate, Global.Setup.f0, Global.Setup.f1);
        }

        private static List<string> Receive(short[] audio, Chirps chirps, Action<DeModulator> onBlock, List<byte> checksums)
        {
            // Room for five seconds of samples, 40000 at the default 8000 Hz.
            ShortFifo fifo = new ShortFifo(Global.Setup.sampleRate * 5);
            DeModulator demodulator = new DeModulator(chirps, fifo, Global.Setup.bitsPerSymbol, Global.Setup.dataOnlyBL);
            List<string> messages = new List<string>();
            // Silence after the audio lets the last block finish.
            short[] samples = audio.Concat(new short[Global.Setup.sampleRate]).ToArray();
            // The last chunk may be shorter, because Skip and Take stop at the array end.
            for (int start = 0; start < samples.Length; start += 800)
            {
                foreach (short sample in samples.Skip(start).Take(800))
                {
                    fifo.Write(sample);
                }
                // After each ReadA, detected chooses the work: None, First and Second keep
                // searching preambles, Third correlates data symbols, and Block hands over the
                // finished block.
                while (fifo.AReady())
                {
                    fifo.ReadA();
                    if (demodulator.detected == DeModulator.Detected.None || demodulator.detected == DeModulator.Detected.First ||
                        demodulator.detected == DeModulator.Detected.Second)
                    {
                        demodulator.CorrelatePreAmblesIQ(0);
                    }
                    else if (demodulator.detected == DeModulator.Detected.Third)
                    {
                        demodulator.CorrelateSymbolsIQ();
                    }
                    else if (demodulator.detected == DeModulator.Detected.Block)
                    {
                        // The hook runs before SymbolsToString reads the block, so symbols it
                        // changes reach the parity correction.
                        onBlock?.Invoke(demodulator);
                        messages.Add(demodulator.SymbolsToString());
                        // Taken once per block, right after SymbolsToString, so checksums lines up
                        // with messages.
                        checksums.Add(demodulator.checksum);
                        // Resetting both starts the next preamble search; otherwise the Block
                        // branch would run again on every later ReadA.
                        demodulator.detected = DeModulator.Detected.None;
                        demodulator.index = -1;
                    }
                }
            }
            return messages;
        }

        private static List<string> SendAndReceive(Action<DeModulator> onBlock = null, List<byte> checksums = null)
        {
            Chirps chirps = NewChirps();
            Modulator modulator = new Modulator(chirps, Global.Setup.bitsPerSymbol, Global.Setup.dataOnlyBL);
            modulator.CreateBlockAudio(text);
            // A caller that passes no list still gets a list for Receive to add to.
            return Receive(modulator.audioBlock, chirps, onBlock, checksums ?? new List<byte>());
        }

        [Fact]
        public void TextOfSeveralBlocks_ComesBackThroughTheDemodulator()
        {
            List<string> messages = SendAndReceive();

            // Four blocks for the 13-character text at the default settings.
            Assert.Equal(4, messages.Count);
            Assert.Equal(text, string.Concat(messages).TrimEnd('\0'));
            Assert.True(Global.DecodeResult);
        }

        [Fact]
        public void ChirpRateThatDoesNotDivideTheSampleRate_TextStillComesBack()
        {
            // NewChirps reads chirpRate, so it must be set before SendAndReceive builds the modem.
            Global.Setup.chirpRate = 12;   // 8000 / 12 = 666.7 samples a symbol, rounded up at percent 1

            List<string> messages = SendAndReceive();

            Assert.Equal(text, string.Concat(messages).TrimEnd('\0'));
            Assert.True(Global.DecodeResult);
        }

        [Fact]
        public void WithCheckSum_GoodBlocksGiveChecksumZero()
        {
            // Set before SendAndReceive, so both the Modulator and the DeModulator it builds see
            // it.
            Global.Setup.isCheckSum = true;
            List<byte> checksums = new List<byte>();

            List<string> messages = SendAndReceive(checksums: checksums);

            Assert.Equal(text, string.Concat(messages).TrimEnd('\0'));
            // One value per block in the order received, each 0 when the block checks out.
            Assert.Equal(new byte[] { 0, 0, 0, 0 }, checksums);
        }

        [Fact]
        public void WrongSymbols_AreCorrectedByTheParity()
        {
            List<string> messages = SendAndReceive(demodulator =>
            {
                // Symbols hold 4 bits, so XOR with 5 and with 12 keeps both symbols in 0..15 while
                // making them wrong.
                demodulator.blockSymbolsArray[1] ^= 5;
                demodulator.blockSymbolsArray[9] ^= 12;
            });

            Assert.Equal(text, string.Concat(messages).TrimEnd('\0'));
            Assert.True(Global.DecodeResult);
        }

        [Fact]
        public void PlayAudioToFile_WritesTheAudioBlockAsWav()
        {
            // The test expects PlayAudio with a path to write audioBlock to a WAV file as 8000 Hz,
            // 16-bit mono.
            Modulator modulator = new Modulator(NewChirps(), Global.Setup.bitsPerSymbol, Global.Setup.dataOnlyBL);
            modulator.CreateSymbolAudio("Hi");
            string path = Path.Combine(Path.GetTempPath(), "LongChat.Tests.wav");

            modulator.PlayAudio(path);

            using (WaveFileReader reader = new WaveFileReader(path))
            {
                Assert.Equal(new WaveFormat(8000, 16, 1), reader.WaveFormat);
                // Length counts data bytes, two per sample; BlockCopy copies them raw, so the
                // little-endian WAV samples map straight onto shorts.
                byte[] bytes = new byte[reader.Length];
                reader.Read(bytes, 0, bytes.Length);
                short[] samples = new short[bytes.Length / 2];
                Buffer.BlockCopy(bytes, 0, samples, 0, bytes.Length);
                Assert.Equal(modulator.audioBlock, samples);
            }
            File.Delete(path);
        }
    }
}
