/*
 * Turns audio samples from a shared ShortFifo into text, one sample position per call. One of the
 * preamble methods (energy or IQ) runs per sample first and follows an up, down, up chirp triple
 * through the Detected stages. When the third peak is valid, it rebases index, estimates a
 * frequency offset from the peak timing and rebuilds the symbol correlators for that offset. The
 * symbol methods then measure slot positions from that rebased index, so their windows only line
 * up after detected reaches Third. Each symbol method decides one symbol per slot into
 * blockSymbolsArray and sets detected to Block when the array is full. SymbolsToString then runs
 * Reed-Solomon correction, drops the parity and checksum symbols and repacks the symbol bits into
 * 7-bit ASCII.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;

namespace LongChat
{


    /// <summary>
    /// When a preamble is accepted, the four symbol reference chirps are regenerated on the shared
    /// Chirps object, so myChirps is changed in place, not only read.
    /// </summary>
    class DeModulator
    {
        /// <summary>
        /// XOR computed in SymbolsToString over the data and checksum symbols; 0 means the checksum
        /// symbol equals the XOR of the data symbols. It is left unchanged when checksums are off.
        /// </summary>
        public byte checksum = 0;

        /// <summary>
        /// Last value picked by CorrelateSymbols; the preamble methods declare a local r that hides
        /// this field.
        /// </summary>
        private double r = 0;
        private Chirps myChirps;
        private ShortFifo myFifo;

        private CorrelationNew updownCorrelation;    // correlaion objects
        private CorrelationNew upICorrelation, upQCorrelation, downICorrelation, downQCorrelation;    //correlation objects
        private CorrelationNew upICorrelationPA, upQCorrelationPA, downICorrelationPA, downQCorrelationPA;    //correlation objects for preambles

        private CorrelationNew singleChirpICorrelation, singleChirpQCorrelation;    //correlation objects for demodulating to LetterBlocks

        public enum Detected { None, First, Second, Third, Symbol, Block}; // enum to signal if a transmission is detected or not, lower level variable

        public enum States { ThrSearch, PeakSearch};  // this shows which level of detection we are at

        private int symbolNumber;   // location index of the maxValue
        private int numOfDeltas;    // shows how many deltas, 2^bitsPerSymbol
        /// <summary>
        /// Circular buffer of the last meanArray.Length squared preamble correlations; mean holds
        /// their running sum, not an average.
        /// </summary>
        private double[] meanArray;
        private int meanIndex;
        /// <summary>
        /// Sample counter advanced once per call of every correlation method. It is set to -1 while
        /// nothing is detected so the next call starts at 0. After a valid preamble it is rebased
        /// so that symbol slots are counted from the corrected third preamble peak.
        /// </summary>
        public int index = -1;
        public int eventIndex;
        public double mean;
        /// <summary>
        /// Samples per chirp plus 100; e.g. sampleRate 48000 and chirpRate 20 give 2500.
        /// </summary>
        public int chirpLength;

        States currentState = States.ThrSearch; // upper "state" which shows what stage of detectionn we are at
        public Detected detected = Detected.None;           // enum Detected
        /// <summary>
        /// Strongest accepted preamble peak of the current stage and its index; later peaks are
        /// timed against maxRIndex.
        /// </summary>
        private double maxR = 0;
        public int maxRIndex;
        /// <summary>
        /// tempIndex and tempMaxR hold the best sample inside the current peak window until the
        /// window closes.
        /// </summary>
        private int tempIndex;     // Index for indexing the temporary array for sample correlation 
        private int thrIndex;      // Index of the received signal peak
        private double tempMaxR;
        public int preamblePeakSearchWidth;
        private int symbolPeakSearchWidth;
        private int k;

        /// <summary>
        /// Best candidate in the current symbol window: correlation value, symbol number (position
        /// in the combined up/down result) and the index where it was found.
        /// </summary>
        public struct Symbol { public double R; public int Number; public int Index; }
        Symbol mySymbol;    // symbol variable struct
        /// <summary>
        /// Count of symbols stored for the current block; it also moves the expected slot centre
        /// one slot further for each stored symbol.
        /// </summary>
        int numOfDetectedSymbols;
        public byte[] blockSymbolsArray;

        private int dataOnlyBL;
        private int bitsPerSymbol;

        /// <summary>
        /// symbolsR holds |R| of each decided symbol; preambleR and preambleRIndexes hold |maxR|
        /// and the index of the three preamble peaks.
        /// </summary>
        public double[] symbolsR, preambleR;
        public int[] preambleRIndexes;
        /// <summary>
        /// Fraction of two preamble slots by which the third peak may miss its expected place; with
        /// chirpLengthPA + 100 = 2000, that is under 40 samples.
        /// </summary>
        private double timeTolerance = 0.01;
        /// <summary>
        /// Per-symbol score for the current window, used by the energy and IQ symbol methods; it is
        /// cleared after each decision and when a preamble is accepted.
        /// </summary>
        private double[] rArraySums;
        /// <summary>
        /// Frequency offset in Hz derived from the preamble timing and used to regenerate the
        /// symbol reference chirps.
        /// </summary>
        public int shiftedFreq;

        private readonly ReedSolomonDecoder RSD;

        /// <summary>
        /// Slack in samples for preamble peak spacing: it lowers the minimum spacing and raises the
        /// reset timeout by twice its value.
        /// </summary>
        private int freqTolerance;

        public DeModulator(Chirps _myChirps, ShortFifo _myFifo, int _bitsPerSymbol, int _dataOnlyBL)
        {

            dataOnlyBL = _dataOnlyBL;
            bitsPerSymbol = _bitsPerSymbol;
            // The block holds dataOnlyBL data symbols, 6 Reed-Solomon parity symbols and one
            // checksum symbol when enabled; e.g. 10 data symbols give 16, or 17 with the checksum.
            int tempBlockBytes = dataOnlyBL + 6; // ReedSolomon err correction bytes

            if (Global.Setup.isCheckSum)    // more space required in case the checksum is used
            {
                tempBlockBytes++;
            }
            blockSymbolsArray = new byte[tempBlockBytes];
            symbolsR = new double[tempBlockBytes];
            preambleR = new double[3];
            preambleRIndexes = new int[3];
            myChirps = _myChirps;
            myFifo = _myFifo;

            upICorrelationPA = new CorrelationNew(myChirps.upIChirpPaRx);            // init correlators for preambles
            upQCorrelationPA = new CorrelationNew(myChirps.upQChirpPaRx);
            downICorrelationPA = new CorrelationNew(myChirps.downIChirpPaRx);
            downQCorrelationPA = new CorrelationNew(myChirps.downQChirpPaRx);
            updownCorrelation = new CorrelationNew(myChirps.updownChirpPaRx);

            upICorrelation = new CorrelationNew(myChirps.upChirpISymRx);            // init correlators for symbols
            upQCorrelation = new CorrelationNew(myChirps.upChirpQSymRx);
            downICorrelation = new CorrelationNew(myChirps.downChirpISymRx);
            downQCorrelation = new CorrelationNew(myChirps.downChirpQSymRx);

            singleChirpICorrelation = new CorrelationNew(myChirps.IChirpSymRx);
            singleChirpQCorrelation = new CorrelationNew(myChirps.QChirpSymRx);

            // Half the symbol alphabet, 2^(bitsPerSymbol-1), e.g. 4 for 3 bits, so the up and down
            // correlators together cover 2^bitsPerSymbol symbols.
            numOfDeltas = Convert.ToInt32(Math.Pow(2, bitsPerSymbol - 1));

            index = -1;

            // Search widths come from sampleRate/(f1-f0) with integer division; e.g. 48000 Hz over
            // a 1000 Hz band gives 48, so a preamble window is 144 samples and a symbol window is
            // ±48 around each slot centre.
            preamblePeakSearchWidth = 3 * myChirps.sampleRate / (myChirps.f1 - myChirps.f0);
            chirpLength = myChirps.sampleRate / myChirps.chirpRate + 100;

            symbolPeakSearchWidth = myChirps.sampleRate / (myChirps.f1 - myChirps.f0);


            // The symbol loops index values with this length, so the combined up/down result must
            // have at least 2^Global.Setup.bitsPerSymbol entries.
            rArraySums = new double[Convert.ToInt32(Math.Pow(2,Global.Setup.bitsPerSymbol))];
            
            // The moving-sum length scales with the sample rate: 14 at 24000 Hz and 28 at 48000
            // Hz.
            meanArray = new double[14*myChirps.sampleRate/24000];
            meanIndex = 0;
            mean = 0;

            freqTolerance = 350 * myChirps.sampleRate / (myChirps.chirpRatePA * (myChirps.f1 - myChirps.f0));

            // The Reed-Solomon field has 2^bitsPerSymbol elements, so each received symbol is one
            // field element.
            GenericGF field = new GenericGF(Global.PrimPoly, (int)Math.Pow(2, Global.Setup.bitsPerSymbol), 1);
            RSD = new ReedSolomonDecoder(field);
        }


        /// <summary>
        /// Correlates symbols 0-3 for I branch
        /// </summary>
        /// <returns></returns>
        public double CorrelateSymbols()
        {
            index++;
            // Offset from the centre of the expected slot, where slot n centres on
            // (chirpLength+100)*(n+1) after the rebased index; e.g. with chirpLength 2400 the
            // third symbol (n=2) centres on 7500.
            int i = index - (myChirps.chirpLength + 100) * (1 + numOfDetectedSymbols);

            // Outside the window nothing is correlated and 0 is returned, so correlation cost is
            // paid only near slot centres.
            if (Math.Abs(i) > symbolPeakSearchWidth)
            {
                return 0;
            }

            double[] Ri = upICorrelation.CorrelateMultiSymbolOptimized(myFifo.Fifo, myFifo.readPointerA, numOfDeltas);
            double[] Rd = downICorrelation.CorrelateMultiSymbolOptimized(myFifo.Fifo, myFifo.readPointerA, numOfDeltas);
            // Up results come first and down results after, so the position in values is the
            // symbol number; with 4 deltas, up gives 0–3 and down gives 4–7.
            double[] values = Ri.Concat(Rd).ToArray();
            double max = values.Max();
            double min = values.Min();
            // Keeps the signed value with the larger magnitude, so a strong negative correlation
            // also counts; a tie favours max.
            if (Math.Abs(max) >= Math.Abs(min))
            {
                r = max;
            }
            else
            {
                r = min;
            }
            // IndexOf returns the first position holding r, so equal values resolve to the lower
            // symbol number.
            symbolNumber = Array.IndexOf(values, r);
            // The window's best sample is kept across calls, so the symbol is decided on the
            // strongest sample rather than per sample.
            if (Math.Abs(r) > Math.Abs(mySymbol.R))
            {
                mySymbol.R = r;
                mySymbol.Number = symbolNumber;
                mySymbol.Index = index;
            }

            // At the last sample of the window the symbol is decided once; storing it moves the
            // next slot centre one slot further.
            if (i == symbolPeakSearchWidth)
            {
                blockSymbolsArray[numOfDetectedSymbols] = Convert.ToByte(mySymbol.Number);
                symbolsR[numOfDetectedSymbols] = Math.Abs(mySymbol.R);
                numOfDetectedSymbols++;
                // A full block raises Block and restarts at slot 0, so the next decided slot
                // writes index 0 again.
                if (numOfDetectedSymbols == blockSymbolsArray.Length)
                {
                    detected = Detected.Block;
                    numOfDetectedSymbols = 0;
                }
                // Clearing the candidate lets the next window start from zero magnitude.
                mySymbol.R = 0;
                mySymbol.Number = 0;
                mySymbol.Index = 0;
            }
            return r;
        }

        /// <summary>
        /// Correlates symbols 0-7
        /// </summary>
        /// <returns></returns>
        public double CorrelateSymbolsEnergy()
        {
            index++;
            int i = index - (myChirps.chirpLength + 100) * (1 + numOfDetectedSymbols);

            if (Math.Abs(i) > symbolPeakSearchWidth)
            {
                return 0;
            }

            double[] Ri = upICorrelation.CorrelateMultiSymbolOptimized(myFifo.Fifo, myFifo.readPointerA, numOfDeltas);
            double[] Rd = downICorrelation.CorrelateMultiSymbolOptimized(myFifo.Fifo, myFifo.readPointerA, numOfDeltas);
            double[] values = Ri.Concat(Rd).ToArray();

            // Adds each symbol's squared correlation over every window sample, so a symbol wins on
            // energy summed across the window rather than on a single peak.
            for (int k=0; k<rArraySums.Length; k++)
            {
                rArraySums[k] += values[k] * values[k];
            }
            // At the window end the largest sum decides the symbol; the sums are cleared
            // afterwards so windows never mix.
            if (i == symbolPeakSearchWidth)
            {
                double max = rArraySums.Max();
                symbolNumber = Array.IndexOf(rArraySums, max);

                mySymbol.R = max;
                mySymbol.Number = symbolNumber;
                mySymbol.Index = index;
                blockSymbolsArray[numOfDetectedSymbols] = Convert.ToByte(mySymbol.Number);
                symbolsR[numOfDetectedSymbols] = Math.Abs(mySymbol.R);
                numOfDetectedSymbols++;
                if (numOfDetectedSymbols == blockSymbolsArray.Length)
                {
                    detected = Detected.Block;
                    numOfDetectedSymbols = 0;
                }
                mySymbol.R = 0;
                mySymbol.Number = 0;
                mySymbol.Index = 0;
                for (int k = 0; k < rArraySums.Length;k++)
                {
                    rArraySums[k] = 0;
                }
            }
            return r;
        }

        /// <summary>
        /// Correlates symbols 0-7 in IQ
        /// </summary>
        /// <returns></returns>
        public double CorrelateSymbolsIQ()
        {
            index++;
            int i = index - (myChirps.chirpLength + 100) * (1 + numOfDetectedSymbols);

            if (Math.Abs(i) > symbolPeakSearchWidth)
            {
                return 0;
            }

            double[] Rupi = upICorrelation.CorrelateMultiSymbolOptimized(myFifo.Fifo, myFifo.readPointerA, numOfDeltas);
            double[] Rupq = upQCorrelation.CorrelateMultiSymbolOptimized(myFifo.Fifo, myFifo.readPointerA, numOfDeltas);

            for (int k=0;k<Rupi.Length;k++)
            {
                Rupi[k] = Math.Sqrt(Rupi[k] * Rupi[k] + Rupq[k] * Rupq[k]);
            }

            double[] Rdowni = downICorrelation.CorrelateMultiSymbolOptimized(myFifo.Fifo, myFifo.readPointerA, numOfDeltas);
            double[] Rdownq = downQCorrelation.CorrelateMultiSymbolOptimized(myFifo.Fifo, myFifo.readPointerA, numOfDeltas);
            for (int k = 0; k < Rdowni.Length; k++)
            {
                Rdowni[k] = Math.Sqrt(Rdowni[k] * Rdowni[k] + Rdownq[k] * Rdownq[k]);
            }
            double[] values = Rupi.Concat(Rdowni).ToArray();  
            
            // Magnitudes are never negative, so each entry ends as the largest magnitude its
            // symbol reached in the window (max-hold, not a sum).
            for (int k=0;k<rArraySums.Length;k++)
            {
                if (Math.Abs(values[k])>rArraySums[k])
                {
                    rArraySums[k] = Math.Abs(values[k]);
                }
            }

            // Decides on the largest held magnitude, stores it like the other symbol methods, then
            // clears the holds for the next window.
            if (i == symbolPeakSearchWidth)
            {
                double max = rArraySums.Max();
                symbolNumber = Array.IndexOf(rArraySums, max);

                mySymbol.R = max;
                mySymbol.Number = symbolNumber;
                mySymbol.Index = index;
                blockSymbolsArray[numOfDetectedSymbols] = Convert.ToByte(mySymbol.Number);
                symbolsR[numOfDetectedSymbols] = Math.Abs(mySymbol.R);
                numOfDetectedSymbols++;
                if (numOfDetectedSymbols == blockSymbolsArray.Length)
                {
                    detected = Detected.Block;
                    numOfDetectedSymbols = 0;
                }
                mySymbol.R = 0;
                mySymbol.Number = 0;
                mySymbol.Index = 0;
                for (int k = 0; k < rArraySums.Length; k++)
                {
                    rArraySums[k] = 0;
                }
            }
            return r;
        }

        /// <summary>
        /// Runs one preamble detection step per sample and returns the moving energy sum;
        /// _eventIndexIndex is the caller's position, used to turn the rebased index into
        /// eventIndex.
        /// </summary>
        public double CorrelatePreAmblesEnergy(int _eventIndexIndex)
        {
            int timingOffset = 0;
            index++;
            // This local r hides the field r, so the symbol methods' last value is not touched
            // here.
            double r = 0;

            // define which mix of up/down preamble to use
            if (detected == Detected.None)
            {
                // The stage picks the reference: None and Second look for an up chirp, First looks
                // for a down chirp. In any later stage r stays 0, so the moving sum falls to 0.
                r = upICorrelationPA.CorrelateMonoSymbolOptimized(myFifo.Fifo, myFifo.readPointerA);
            }
            else if (detected == Detected.First)
            {
                r = downICorrelationPA.CorrelateMonoSymbolOptimized(myFifo.Fifo, myFifo.readPointerA);
            }
            else if (detected == Detected.Second)
            {
                r = upICorrelationPA.CorrelateMonoSymbolOptimized(myFifo.Fifo, myFifo.readPointerA);
            }

            // Squaring turns the correlation into non-negative energy.
            r *= r;

            // Running sum over the circular buffer: subtract the oldest entry, overwrite it, then
            // add the new one. With 28 slots the sum covers the last 28 samples, which places its
            // peak about 14 samples late.
            mean -= meanArray[meanIndex];
            meanArray[meanIndex] = Math.Abs(r);
            mean += meanArray[meanIndex];
            meanIndex = (meanIndex + 1) % meanArray.Length;

            r = mean;

            if (currentState == States.ThrSearch)   // looking for threshold
            {
                // A threshold crossing opens a peak window that starts at this sample.
                if (Math.Abs(r) > Global.Setup.threshold)
                {
                    currentState = States.PeakSearch;
                    thrIndex = index;
                    tempIndex = index;
                    tempMaxR = r;
                }
                else if (detected == Detected.None)
                {
                    index = -1; // no detection over thrshold, re-index to wait for detection
                }
                else if (index - maxRIndex > myChirps.chirpLengthPA + 100 + 2 * freqTolerance)// detected but no new detection over thr, thus no next detection, reset
                {
                    // The wait limit is one preamble slot plus twice freqTolerance after the last
                    // accepted peak; past that, a partial detection is dropped.
                    detected = Detected.None;
                    index = -1; // reindex, to be able to detect the preamble again
                }
            }
            else
            {
                if (currentState == States.PeakSearch)  // just passed the threshold, lets see if we can see a better peak
                {
                    // Within preamblePeakSearchWidth samples of the crossing only the strongest
                    // sample is tracked; here the window stays fixed from the crossing.
                    if (index - thrIndex <= preamblePeakSearchWidth)
                    {
                        if (Math.Abs(r) > Math.Abs(tempMaxR))
                        {
                            tempMaxR = r;
                            tempIndex = index;
                        }
                    }
                    else
                    {
                        // The window has closed; the current stage decides what the peak means.
                        if (detected == Detected.None)
                        {
                            maxR = tempMaxR;
                            maxRIndex = tempIndex;
                            preambleR[0] = Math.Abs(maxR);
                            preambleRIndexes[0] = tempIndex;
                            detected = Detected.First;
                        }
                        else if (detected == Detected.First)
                        {
                            // A peak counts as the next preamble only if it comes at least one
                            // slot minus 2*freqTolerance after the last peak; a nearer, stronger
                            // peak replaces the current candidate instead.
                            if (tempIndex - maxRIndex > myChirps.chirpLengthPA + 100 - 2 * freqTolerance)
                            {
                                maxR = tempMaxR;
                                maxRIndex = tempIndex;
                                preambleR[1] = Math.Abs(maxR);
                                preambleRIndexes[1] = tempIndex;
                                detected = Detected.Second;
                            }
                            else if (tempMaxR > maxR)
                            {
                                maxR = tempMaxR;
                                maxRIndex = tempIndex;
                                detected = Detected.First;
                            }
                        }
                        else if (detected == Detected.Second)
                        {
                            if (tempIndex - maxRIndex > myChirps.chirpLengthPA + 100 - 2 * freqTolerance)
                            {
                                // The third peak is valid only within 2*slot*timeTolerance of two
                                // slots after the first peak; e.g. with a 2000-sample slot and a
                                // first peak at 1000, it must lie between 4960 and 5040.
                                if (Math.Abs(tempIndex - preambleRIndexes[0] - 2 * (myChirps.chirpLengthPA + 100)) < 2 * (myChirps.chirpLengthPA + 100) * timeTolerance) // valid detection
                                {
                                    maxR = tempMaxR;
                                    maxRIndex = tempIndex;
                                    preambleR[2] = Math.Abs(maxR);
                                    preambleRIndexes[2] = tempIndex;

                                    // A frequency offset shifts up-chirp and down-chirp
                                    // correlation peaks in opposite time directions, so the middle
                                    // (down) peak's distance from the midpoint of the two up peaks
                                    // measures it. E.g. peaks at 1000, 3050 and 5000 give
                                    // (6100-6000)/4 = 25 with integer division.
                                    timingOffset = (2 * preambleRIndexes[1] - preambleRIndexes[0] - preambleRIndexes[2]) / 4;
                                    // Rebases index to count from maxRIndex - meanArray.Length/2 +
                                    // timingOffset, which is the third peak with the sum delay
                                    // undone and the offset applied. E.g. index 5100, maxRIndex
                                    // 5000, length 28 and offset 25 give 89.
                                    index -= maxRIndex - meanArray.Length / 2 + timingOffset;

                                    // The caller's coordinate of the new zero point.
                                    eventIndex = _eventIndexIndex - index;

                                    detected = Detected.Third;

                                    // Converts the sample offset to Hz using the preamble sweep
                                    // rate chirpRatePA*(f1-f0)/sampleRate Hz per sample. E.g. 25
                                    // samples at 10 chirps/s over a 1000 Hz band at 48000 Hz give
                                    // about 5.2, rounded to 5.
                                    shiftedFreq = Convert.ToInt32(timingOffset * (myChirps.chirpRatePA * (myChirps.f1 - myChirps.f0) / (1.0 * myChirps.sampleRate)));

                                    myChirps.upChirpISymRx = myChirps.CreateUpDownChirpFlexible(
                                        shiftedFreq,
                                        0,
                                        1);
                                    myChirps.upChirpQSymRx = myChirps.CreateUpDownChirpFlexible(
                                        shiftedFreq,
                                        Math.PI / 2,
                                        1);
                                    myChirps.downChirpISymRx = myChirps.CreateDownUpChirpFlexible(
                                        shiftedFreq,
                                        0,
                                        1);
                                    myChirps.downChirpQSymRx = myChirps.CreateDownUpChirpFlexible(
                                        shiftedFreq,
                                        Math.PI / 2,
                                        1);

                                    upICorrelation = new CorrelationNew(myChirps.upChirpISymRx);            // init correlators for symbols
                                    upQCorrelation = new CorrelationNew(myChirps.upChirpQSymRx);
                                    downICorrelation = new CorrelationNew(myChirps.downChirpISymRx);
                                    downQCorrelation = new CorrelationNew(myChirps.downChirpQSymRx);
                                    // Clears the per-symbol scores so the first symbol window
                                    // starts empty.
                                    for (int i = 0; i < rArraySums.Length; i++)
                                    {
                                        rArraySums[i] = 0;
                                    }
                                }
                                else if (tempMaxR > maxR)
                                {
                                    // A stronger third peak with bad timing becomes the new
                                    // reference, and the search falls back to First to look for a
                                    // down chirp after it.
                                    maxR = tempMaxR;
                                    maxRIndex = tempIndex;
                                    detected = Detected.First;
                                }
                            }
                            else if (tempMaxR > maxR)
                            {
                                // A stronger peak that is too close to the last one replaces it
                                // and also returns the search to First.
                                maxR = tempMaxR;
                                maxRIndex = tempIndex;
                                detected = Detected.First;
                            }
                        }

                        // Every closed window, accepted or not, returns to threshold search.
                        currentState = States.ThrSearch; // look again for peaks above thr
                    }
                }
            }
            k++;
            return r;
        }

        /// <summary>
        /// Follows the same stage sequence as the energy variant, but on the I/Q magnitude of a
        /// single sample with no moving sum, so there is no half-window delay to undo.
        /// </summary>
        public double CorrelatePreAmblesIQ(int _eventIndexIndex)
        {
            int timingOffset = 0;
            index++;
            double r;

            // define which mix of up/down preamble to use
            if (detected == Detected.None || detected == Detected.Second)
            {
                // None and Second look for an up chirp, First looks for a down chirp; any later
                // stage yields 0, so no threshold is crossed.
                double ri = upICorrelationPA.CorrelateMonoSymbolOptimized(myFifo.Fifo, myFifo.readPointerA);
                double rq = upQCorrelationPA.CorrelateMonoSymbolOptimized(myFifo.Fifo, myFifo.readPointerA);
                r = Math.Sqrt(ri * ri + rq * rq);
            }
            else if (detected == Detected.First)
            {
                double ri = downICorrelationPA.CorrelateMonoSymbolOptimized(myFifo.Fifo, myFifo.readPointerA);
                double rq = downQCorrelationPA.CorrelateMonoSymbolOptimized(myFifo.Fifo, myFifo.readPointerA);
                r = Math.Sqrt(ri * ri + rq * rq);
            }
            else
            {
                r = 0;
            }



            if (currentState == States.ThrSearch)   // looking for threshold
            {
                if (Math.Abs(r) > Global.Setup.threshold)
                {
                    currentState = States.PeakSearch;
                    thrIndex = index;
                    tempIndex = index;
                    tempMaxR = r;
                }
                else if (detected == Detected.None)
                {
                    index = -1; // no detection over thrshold, re-index to wait for detection
                }
                else if (index - maxRIndex > myChirps.chirpLengthPA + 100 + 2 * freqTolerance)// detected but no new detection over thr, thus no next detection, reset
                {
                    detected = Detected.None;
                    index = -1; // reindex, to be able to detect the preamble again
                }
            }
            else
            {
                if (currentState == States.PeakSearch)  // just passed the threshold, lets see if we can see a better peak
                {
                    if (index - thrIndex <= preamblePeakSearchWidth)
                    {
                        if (Math.Abs(r) > Math.Abs(tempMaxR))
                        {
                            tempMaxR = r;
                            tempIndex = index;
                            // Moving thrIndex with every new maximum makes the window end
                            // preamblePeakSearchWidth samples after the latest maximum, so a
                            // rising peak keeps extending it.
                            thrIndex = index;
                        }
                    }
                    else
                    {
                        if (detected == Detected.None)
                        {
                            maxR = tempMaxR;
                            maxRIndex = tempIndex;
                            preambleR[0] = Math.Abs(maxR);
                            preambleRIndexes[0] = tempIndex;
                            detected = Detected.First;
                        }
                        else if (detected == Detected.First)
                        {
                            if (tempIndex - maxRIndex > myChirps.chirpLengthPA + 100 - 2 * freqTolerance)
                            {
                                maxR = tempMaxR;
                                maxRIndex = tempIndex;
                                preambleR[1] = Math.Abs(maxR);
                                preambleRIndexes[1] = tempIndex;
                                detected = Detected.Second;
                            }
                            else if (tempMaxR > maxR)
                            {
                                maxR = tempMaxR;
                                maxRIndex = tempIndex;
                                detected = Detected.First;
                            }
                        }
                        else if (detected == Detected.Second)
                        {
                            if (tempIndex - maxRIndex > myChirps.chirpLengthPA + 100 - 2 * freqTolerance)
                            {
                                if (Math.Abs(tempIndex - preambleRIndexes[0] - 2 * (myChirps.chirpLengthPA + 100)) < 2 * (myChirps.chirpLengthPA + 100) * timeTolerance) // valid detection
                                {
                                    maxR = tempMaxR;
                                    maxRIndex = tempIndex;
                                    preambleR[2] = Math.Abs(maxR);
                                    preambleRIndexes[2] = tempIndex;

                                    timingOffset = (2 * preambleRIndexes[1] - preambleRIndexes[0] - preambleRIndexes[2]) / 4;
                                    // Rebases without the half-window term because this score has
                                    // no sum delay; e.g. index 5100, maxRIndex 5000 and offset 25
                                    // give 75.
                                    index -= maxRIndex + timingOffset;

                                    eventIndex = _eventIndexIndex - index;

                                    detected = Detected.Third;

                                    shiftedFreq = Convert.ToInt32(timingOffset * (myChirps.chirpRatePA * (myChirps.f1 - myChirps.f0) / (1.0 * myChirps.sampleRate)));

                                    myChirps.upChirpISymRx = myChirps.CreateUpDownChirpFlexible(
                                        shiftedFreq,
                                        0,
                                        1);
                                    myChirps.upChirpQSymRx = myChirps.CreateUpDownChirpFlexible(
                                        shiftedFreq,
                                        Math.PI / 2,
                                        1);
                                    myChirps.downChirpISymRx = myChirps.CreateDownUpChirpFlexible(
                                        shiftedFreq,
                                        0,
                                        1);
                                    myChirps.downChirpQSymRx = myChirps.CreateDownUpChirpFlexible(
                                        shiftedFreq,
                                        Math.PI / 2,
                                        1);

                                    upICorrelation = new CorrelationNew(myChirps.upChirpISymRx);            // init correlators for symbols
                                    upQCorrelation = new CorrelationNew(myChirps.upChirpQSymRx);
                                    downICorrelation = new CorrelationNew(myChirps.downChirpISymRx);
                                    downQCorrelation = new CorrelationNew(myChirps.downChirpQSymRx);

                                    for (int i = 0; i < rArraySums.Length; i++)
                                    {
                                        rArraySums[i] = 0;
                                    }
                                }
                                else if (tempMaxR > maxR)
                                {
                                    maxR = tempMaxR;
                                    maxRIndex = tempIndex;
                                    detected = Detected.First;
                                }
                            }
                            else if (tempMaxR > maxR)
                            {
                                maxR = tempMaxR;
                                maxRIndex = tempIndex;
                                detected = Detected.First;
                            }
                        }

                        currentState = States.ThrSearch; // look again for peaks above thr
                    }
                }
            }
            k++;
            return r;
        }

        /// <summary>
        /// Decodes the current block into text; call it once detected reaches Block.
        /// </summary>
        public string SymbolsToString()
        {
            // The decoder works on int arrays, and the 6 matches the parity symbols added to the
            // block size in the constructor. The array is read back afterwards, so any correction
            // written into it reaches blockSymbolsArray.
            int[] tempRSValues = blockSymbolsArray.Select(x => (int)x).ToArray();
            Global.DecodeResult = RSD.Decode(tempRSValues,6);
            // Replaces blockSymbolsArray with a new array; the (byte) cast keeps the low 8 bits.
            blockSymbolsArray = tempRSValues.Select(x => (byte)x).ToArray();

            byte[] tempByteArray;
            if (Global.Setup.isCheckSum)    // check cksum value to assure the integrity of the received data
            {
                checksum = 0;
                // The XOR covers everything but the 6 parity symbols, checksum symbol included, so
                // it gives 0 exactly when the checksum equals the XOR of the data; e.g. data 5 and
                // 3 with checksum 6 give 0.
                for (int i = 0; i < blockSymbolsArray.Length - 6; i++)
                {
                    checksum = Convert.ToByte(checksum ^ blockSymbolsArray[i]);
                }
                // Drops the parity symbols and the checksum symbol just before them.
                tempByteArray = blockSymbolsArray.Take(blockSymbolsArray.Length - 6 -1).ToArray();
            }
            else
            {
                tempByteArray = blockSymbolsArray.Take(blockSymbolsArray.Length - 6).ToArray();
            }
            return NBitSymbolsToString(tempByteArray);
        }
        
        /// <summary>
        /// Concatenates the low bitsPerSymbol bits of each symbol, most significant first, and
        /// reads the result as 7-bit ASCII characters.
        /// </summary>
        public string NBitSymbolsToString(byte[] bytes)
        {
            // The length is rounded down to whole 7-bit characters; e.g. 8 symbols of 4 bits give
            // 32 bits, of which 28 are kept as four characters.
            BitArray tempBitArray = new BitArray(bytes.Length * bitsPerSymbol / 7 * 7, false);
            int tempBitArrayIndex = 0;
            int tempByte = 0;

            for (int i = 0; i < bytes.Length; i++)
            {
                // The mask starts at the symbol's top bit, e.g. 0b100 for 3 bits, and moves right
                // once per bit.
                tempByte = 1 << (bitsPerSymbol - 1);
                for (int j = 0; j < bitsPerSymbol; j++)
                {
                    if (Convert.ToByte(bytes[i] & tempByte) == tempByte)
                    {
                        if (tempBitArrayIndex < tempBitArray.Length) // the symbol bits need not fill whole 7-bit characters, e.g. 72 bits give 72/7 = 10.28 characters
                        {
                            tempBitArray[tempBitArrayIndex] = true;    // thus the bits beyond the last whole character are dropped
                        }
                    }
                    tempByte >>= 1;
                    // The position advances for zero bits too, since the array starts all false.
                    tempBitArrayIndex++;
                }
            }

            // Each 7-bit group becomes one 8-bit byte.
            BitArray ASCIIBitArray = new BitArray(tempBitArray.Count/7*8,false);
            tempBitArrayIndex = 0;

            for (int i=0;i< ASCIIBitArray.Count;i++)
            {
                 // Positions 7, 15, 23 and so on are skipped and stay false, giving every byte a
                 // zero high bit.
                 if ((i+1)%8 != 0)
                {
                    ASCIIBitArray[i] = tempBitArray[tempBitArrayIndex];
                    tempBitArrayIndex++;
                }
            }

            byte[] tempByteArray = new byte[ASCIIBitArray.Count / 8];
            // BitArray.CopyTo puts bit 0 into the least significant bit of the first byte, so each
            // character takes its first stream bit as its lowest bit; e.g. stream bits
            // 1,0,0,0,0,0,1 give 0x41, 'A'.
            ASCIIBitArray.CopyTo(tempByteArray, 0);
            // Every high bit is 0, so each byte is a valid ASCII code.
            return Encoding.ASCII.GetString(tempByteArray);
        }
    }
}
