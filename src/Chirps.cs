using System;
using System.Linq;

namespace LongChat {
    class Chirps {
        public int sampleRate;

        public int chirpRate;
        public int chirpRatePA;
        public int f1;
        public int f0;
        /// <summary>
        /// Down-then-up symbol templates built by CreateAChirp with a 50/50 split.
        /// </summary>
        public double[] IChirpSymRx;
        public double[] QChirpSymRx;
        public double[] ChirpSymTx;

        /// <summary>
        /// Full-symbol linear up sweeps, f0 to f1, built with percent 1 so the second segment is
        /// empty.
        /// </summary>
        public double[] upChirpISymRx;
        public double[] upChirpQSymRx;
        public double[] upChirpSymTx;

        public double[] downChirpISymRx;
        public double[] downChirpQSymRx;
        public double[] downChirpSymTx;

        /// <summary>
        /// Preamble chirps at chirpRatePA, each chirpLengthPA samples long.
        /// </summary>
        public double[] upIChirpPaRx;
        public double[] upQChirpPaRx;
        public double[] upChirpPaTx;

        public double[] downIChirpPaRx;
        public double[] downQChirpPaRx;
        public double[] downChirpPaTx;

        /// <summary>
        /// Mean of the squared transmit up-chirp samples; no square root is taken, so a
        /// full-amplitude sine gives about 0.5.
        /// </summary>
        public double upChirpRmsPaTx;
        public double[] updownChirpPaRx;
        public double rmsChirp;


        /// <summary>
        /// Stays 0 until the first Create* call inside the constructor sets it.
        /// </summary>
        public int chirpLength;
        public readonly int chirpLengthPA;
        /// <summary>
        /// Shared scratch, overwritten by every generator. The linear chirps use it as a sweep rate
        /// in Hz per second; the sine-shaped chirps use it as a phase amplitude in radians.
        /// </summary>
        private double c;
        private double sampleInterval;

        /// <summary>
        /// Hz offset added to the start frequency of each transmit waveform; receive templates pass
        /// 0 instead.
        /// </summary>
        private int freqShiftTx;

        /// <summary>
        /// The order of steps matters: updownChirpPaRx is built last because its size comes from
        /// chirpLength, which only the earlier Create* calls set.
        /// </summary>
        public Chirps(int _sampleRate, int _chirpRate,int _f0, int _f1) {
            sampleRate = _sampleRate;
            chirpRate = _chirpRate;
            // Integer division; a chirpRate below 2 gives 0, and the next division by it throws
            // DivideByZeroException.
            chirpRatePA = _chirpRate/2;
            f1 = _f1;
            f0 = _f0;
            sampleInterval = 1d / (double)sampleRate;

            // Worked example: sampleRate 8000 and chirpRate 20 give chirpRatePA 10 and 800 samples
            // (0.1 s), and c = (f1 - f0) * 10 makes the frequency reach f1 exactly at the end.
            chirpLengthPA = sampleRate / (chirpRatePA );
            c = (f1 - f0) * (chirpRatePA);
            upIChirpPaRx = new double[chirpLengthPA];
            upQChirpPaRx = new double[chirpLengthPA];
            for (int i = 0; i < chirpLengthPA; i++)
            {
                // Phase is 2π(c/2·t² + f0·t) with t = i·sampleInterval, so the instantaneous
                // frequency is f0 + c·t; adding π/2 on the Q line turns it into the cosine
                // companion.
                upIChirpPaRx[i] = Math.Sin(2d * Math.PI * (c / 2d * sampleInterval * i * sampleInterval * i + ((double)f0) * sampleInterval * i));
                upQChirpPaRx[i] = Math.Sin(Math.PI / 2d + 2d * Math.PI * (c / 2d * sampleInterval * i * sampleInterval * i + ((double)f0) * sampleInterval * i));
            }

            upChirpRmsPaTx = 0;
            upChirpPaTx = new double[chirpLengthPA];
            for (int i = 0; i < chirpLengthPA; i++) {
                upChirpPaTx[i] = Math.Sin(2d * Math.PI * (c / 2d * sampleInterval * i * sampleInterval * i + ((double)f0 + freqShiftTx) * sampleInterval * i));
                upChirpRmsPaTx += upChirpPaTx[i] * upChirpPaTx[i];
            }
            // Divides the accumulated energy by the sample count to get a per-sample mean.
            upChirpRmsPaTx /= upChirpPaTx.Length;

            chirpLengthPA = sampleRate / (chirpRatePA);
            c = (f1 - f0) * (chirpRatePA);
            downIChirpPaRx = new double[chirpLengthPA];
            downQChirpPaRx = new double[chirpLengthPA];
            for (int i = 0; i < chirpLengthPA; i++)
            {
                // Starts at f1 and falls at rate c, reaching f0 at the last sample.
                downIChirpPaRx[i] = Math.Sin(2d * Math.PI * (-1 * (c / 2) *sampleInterval * i * sampleInterval * i + ((double)f1) * sampleInterval * i));
                downQChirpPaRx[i] = Math.Sin(Math.PI / 2d + 2d * Math.PI * (-1 * (c / 2) * sampleInterval * i * sampleInterval * i + ((double)f1 ) * sampleInterval * i));
            }

            downChirpPaTx = new double[chirpLengthPA];
            for (int i = 0; i < chirpLengthPA; i++) {
                downChirpPaTx[i] = Math.Sin(2d * Math.PI * (-1 * (c / 2) * sampleInterval * i * sampleInterval * i + ((double)f1 + freqShiftTx) * sampleInterval * i));
            }


            // With percent 1 the whole symbol is one sweep. The second-segment rate divides by
            // zero and becomes infinity, but it is never used because that loop runs zero times.
            upChirpISymRx = CreateUpDownChirpFlexible(0, 0, 1);
            upChirpQSymRx = CreateUpDownChirpFlexible(0, Math.PI / 2d, 1);
            upChirpSymTx = CreateUpDownChirpFlexible(freqShiftTx, 0, 1);
            downChirpISymRx = CreateDownUpChirpFlexible(0, 0, 1);
            downChirpQSymRx = CreateDownUpChirpFlexible(0, Math.PI / 2d, 1);
            downChirpSymTx = CreateDownUpChirpFlexible(freqShiftTx, 0, 1);


            IChirpSymRx = CreateAChirp(0,0d);
            QChirpSymRx = CreateAChirp(0, Math.PI / 2);

            ChirpSymTx = CreateAChirp(freqShiftTx, 0d);
            // Doubling the rate makes the f0 to f1 sweep take half a symbol.
            c = 2 * (f1 - f0) * (chirpRate);
            updownChirpPaRx = new double[chirpLength];
            // For odd lengths the rising half gets the extra sample, e.g. 401 gives midPoint 201.
            int midPoint = chirpLength / 2;
            if ((chirpLength) % 2 != 0)
            {
                midPoint += 1;
            }
            for (int i = 0; i < midPoint; i++)
            {
                updownChirpPaRx[i] = Math.Sin(2d * Math.PI * (c / 2d * sampleInterval * i * sampleInterval * i + ((double)f0) * sampleInterval * i));
            }
            int indexHelp = 0;
            for (int i = midPoint; i < chirpLength; i++)
            {
                // With chirpLength 400, i = 200..399 maps to indexHelp 200..1, so the second half
                // replays the rise backwards, negated.
                indexHelp = chirpLength - i; //DOWN TO UP (FOR RMS TIME DOMAIN 

                updownChirpPaRx[i] = -1.0 * Math.Sin(2d * Math.PI * (c / 2d * sampleInterval * indexHelp * sampleInterval * indexHelp + ((double)f0) * sampleInterval * indexHelp));
            }
        }
        /// <summary>
        /// One symbol sweeping linearly from f0 + _freqShift upward by f1 - f0, starting at phase
        /// _phase.
        /// </summary>
        public double[] CreateLinearUpSymbolChirp(int _freqShift,double _phase)
        {
            chirpLength = sampleRate / (chirpRate);
            c = (f1 - f0) * (chirpRate);
            double[] toReturn = new double[chirpLength];
            for (int i = 0; i < chirpLength; i++)
            {
                toReturn[i] = Math.Sin(_phase + 2d * Math.PI * (c / 2d * sampleInterval * i * sampleInterval * i + ((double)f0 + _freqShift) * sampleInterval * i));
            }
            return toReturn;
        }

        /// <summary>
        /// Mirror of the up version: starts at f1 + _freqShift and falls by f1 - f0 over the
        /// symbol.
        /// </summary>
        public double[] CreateLinearDownSymbolChirp(int _freqShift,double _phase) {
            chirpLength = sampleRate / (chirpRate);
            c = (f1 - f0) * (chirpRate);
            double[] toReturn = new double[chirpLength];
            for (int i = 0; i < chirpLength; i++) {
                toReturn[i] = Math.Sin(_phase+2d * Math.PI * (-1 * (c / 2) * sampleInterval * i * sampleInterval * i + ((double)f1 + _freqShift) * sampleInterval * i));
            }
            return toReturn;
        }

        /// <summary>
        /// Here c = 2(f1 - f0)T, with T the symbol duration. Differentiating the phase gives
        /// frequency f0 + (f1 - f0)·sin(π·i/N), which rises to f1 at mid-symbol and returns to f0.
        /// The phase starts at _phase because c - c·cos 0 = 0.
        /// </summary>
        public double[] CreateHalfSineSymbolChirp(int _freqShift, double _phase)
        {
            chirpLength = sampleRate / (chirpRate );
            c = 2* (f1 - f0) * (sampleInterval * chirpLength);
            double linFactor;
            double[] toReturn = new double[chirpLength];
            for (int i=0; i < chirpLength; i++)
            {
                linFactor = c - (c *Math.Cos(i * Math.PI/chirpLength)) + 2d * Math.PI* ((double)f0 + _freqShift)*sampleInterval * i;
                toReturn[i] = Math.Sin(_phase+linFactor);
            }
            return toReturn;
        }

        /// <summary>
        /// With c = 4(f1 - f0)T, the frequency is f0 + (f1 - f0)·sin(π·i/(2N)): it rises fast at
        /// first and flattens as it nears f1 at the end.
        /// </summary>
        public double[] CreateQuarterSineSymbolChirp_UpTypeA(int _freqShift,double _phase)
        {
            chirpLength = sampleRate / (chirpRate );
            c = 4 * (f1 - f0) * (sampleInterval * chirpLength);
            double linFactor;
            double[] toReturn = new double[chirpLength];
            for (int i = 0; i < chirpLength; i++)
            {
                linFactor = c - (c *Math.Cos(i*Math.PI / (2*chirpLength))) + (2.0 * Math.PI)* ((double)f0 + _freqShift) * sampleInterval * i;
                toReturn[i] = Math.Sin(_phase+linFactor);
            }
            return toReturn;
        }

        /// <summary>
        /// Frequency is f1 - (f1 - f0)·sin(π·i/(2N)), falling from f1 to f0 with the steepest drop
        /// at the start.
        /// </summary>
        public double[] CreateQuarterSineSymbolChirp_DownTypeA(int _freqShift,double _phase)
        {
            chirpLength = sampleRate / (chirpRate);
            c = 4 * (f1 - f0) * (sampleInterval * chirpLength);
            double linFactor;
            double[] toReturn = new double[chirpLength];
            for (int i = 0; i < chirpLength; i++)
            {
                linFactor = -c + (c * Math.Cos(i * Math.PI / (2*chirpLength))) +  (2.0 * Math.PI) * ((double)f1 + _freqShift) * sampleInterval * i;
                toReturn[i] = Math.Sin(_phase + linFactor);
            }
            return toReturn;
        }

        /// <summary>
        /// Splits the symbol 50/50 into an up sweep and a negated down sweep. Dividing c by the
        /// fraction keeps the full f0 to f1 span inside each shorter segment, and the second
        /// segment restarts its phase at i = 0.
        /// </summary>
        public double[] CreateLinearUpSymbolChirpSmoothTransition(int _freqShift, double _phase)
        {
            double percentUp = 50/ 100d;
            //Up Chirp
            chirpLength = Convert.ToInt32(percentUp * sampleRate / (chirpRate));
            c = (f1 - f0) * (chirpRate)/ percentUp;
            double[] upChirp = new double[chirpLength];
            for (int i = 0; i < chirpLength; i++)
            {
                upChirp[i] = Math.Sin(_phase + 2d * Math.PI * (c / 2d * sampleInterval * i * sampleInterval * i + ((double)f0 + _freqShift) * sampleInterval * i));
            }
            //Down Chirp
            double percentDown = (100-50)/100d;
            // Each segment length is rounded on its own, so the result can be one sample longer
            // than chirpLength. For example, 8000 Hz with chirpRate 60 gives 67 + 67 = 134 against
            // 133.
            chirpLength = Convert.ToInt32(percentDown * sampleRate / (chirpRate));
            c = (f1 - f0) * (chirpRate) / percentDown;
            double[] downChirp = new double[chirpLength];
            for (int i = 0; i < chirpLength; i++)
            {
                downChirp[i] = -1.0*Math.Sin(_phase + 2d * Math.PI * (-1* (c / 2) * sampleInterval * i * sampleInterval * i + ((double)f1 + _freqShift) * sampleInterval * i)); 
            }
            chirpLength = sampleRate / (chirpRate);

            //Concat
            upChirp = upChirp.Concat(downChirp).ToArray();
            return upChirp;
        }

        /// <summary>
        /// Same construction with a 90/10 split, starting with the down sweep. At 8000 Hz and
        /// chirpRate 20 this gives 360 falling samples, then 40 negated rising ones; percentUp is
        /// slightly under 0.1 but rounds to 40.
        /// </summary>
        public double[] CreateLinearDownSymbolChirpSmoothTransition(int _freqShift, double _phase)
        {
            double percentDown = 90/ 100d;
            //Down Chirp
            chirpLength = Convert.ToInt32(percentDown * sampleRate / (chirpRate));
            c = (f1 - f0) * (chirpRate) / percentDown;
            double[] downChirp = new double[chirpLength];
            for (int i = 0; i < chirpLength; i++)
            {
                downChirp[i] = Math.Sin(_phase + 2d * Math.PI * (-1 * (c / 2) * sampleInterval * i * sampleInterval * i + ((double)f1 + _freqShift) * sampleInterval * i));
            }
            //Up Chirp
            double percentUp = 1d - percentDown;
            chirpLength = Convert.ToInt32(percentUp * sampleRate / (chirpRate));
            c = (f1 - f0) * (chirpRate) / percentUp;
            double[] upChirp = new double[chirpLength];
            for (int i = 0; i < chirpLength; i++)
            {
                upChirp[i] =-1.0* Math.Sin(_phase + 2d * Math.PI * (c / 2d * sampleInterval * i * sampleInterval * i + ((double)f0 + _freqShift) * sampleInterval * i));
            }
            chirpLength = sampleRate / (chirpRate);
            //Concat
            downChirp = downChirp.Concat(upChirp).ToArray();
            return downChirp;
        }

        /// <summary>
        /// The second half holds an f0 to f1 sweep at double rate. The first half reflects that
        /// sweep around the middle, dropping its first sample.
        /// </summary>
        public double[] CreateDownUpChirpMirroredSmooth(int _freqShift,double _phase)
        {
            chirpLength = sampleRate / (chirpRate);
            double[] toReturn = new double[chirpLength];
            chirpLength = sampleRate / (2 * (chirpRate));
            double[] helpArray = new double[chirpLength];

            c = (f1 - f0) * (chirpRate * 2);
            for (int i = 0; i < chirpLength; i++)
            {
                //pre-calc first part of chirp:
                helpArray[i] = Math.Sin(_phase + 2d * Math.PI * (c / 2d * sampleInterval * i * sampleInterval * i + ((double)f0 + _freqShift) * sampleInterval * i));
                //write high part
                toReturn[chirpLength + i] = helpArray[i];
            }
            //write low part
            for (int i = 0; i < (chirpLength - 1); i++)
            {
                toReturn[(chirpLength - 1) - i] = -1 * helpArray[i + 1];
            }

            //write low part
            for (int i = 0; i < (chirpLength - 1); i++)
            {
                // The sign depends on _phase. A phase of exactly 0 stores the negated mirror, and
                // any other phase stores a plain mirror. With half 200, indices 199..1 receive
                // helpArray[1..199].
                if (_phase == 0)
                {
                    toReturn[(chirpLength - 1) - i] = -1 * helpArray[i + 1];
                }
                else {
                    toReturn[(chirpLength - 1) - i] = helpArray[i + 1];
                }
            }
            // No loop writes index 0, so it becomes the mean of index 1 and the last sample, its
            // neighbours when the symbol repeats.
            toReturn[0] = (toReturn[1] + toReturn[toReturn.Length - 1]) / 2d; //Smooth out first value
            chirpLength = sampleRate / (chirpRate);
            return toReturn;
        }

        /// <summary>
        /// The first N/2 samples (rounded down) fall from f1 to f0 at double rate, and the rest
        /// rise from f0, negated. For example, 401 samples split into 200 and 201.
        /// </summary>
        public double[] CreateDownUpChirp(int _freqShift,double _phase)
        {
            chirpLength = sampleRate / (chirpRate);
            double[] toReturn = new double[chirpLength];
            c = (f1 - f0) * (chirpRate * 2);
            chirpLength = chirpLength / 2;
            for (int i = 0; i < chirpLength; i++)
            {
                toReturn[i] = Math.Sin(_phase + 2d * Math.PI * (-1 * (c / 2) * sampleInterval * i * sampleInterval * i + ((double)f1 + _freqShift) * sampleInterval * i));
            }
            for (int i = 0; i < toReturn.Length- chirpLength; i++)
            {
                toReturn[chirpLength + i] = -1*Math.Sin(_phase + 2d * Math.PI * (c / 2d * sampleInterval * i * sampleInterval * i + ((double)f0 + _freqShift) * sampleInterval * i));
            }
            chirpLength = sampleRate / (chirpRate);
            return toReturn;
        }

        /// <summary>
        /// A down sweep over the fraction percent of the symbol, then a negated up sweep over the
        /// remainder. Each segment spans f0..f1 at its own rate. For example, 8000 Hz, chirpRate 20
        /// and percent 0.5 give 200 falling samples followed by 200 rising ones. Math.Min keeps a
        /// percent above 1 from overrunning the array.
        /// </summary>
        public double[] CreateDownUpChirpFlexible(int freqShift, double phase, double percent)
        {
            chirpLength = sampleRate / (chirpRate);
            double[] toReturn = new double[chirpLength];
            c = (f1 - f0) * (chirpRate) / percent;
            // Rounded first-segment length, at most the symbol; the second segment fills whatever
            // remains of the symbol.
            chirpLength = Math.Min(toReturn.Length, Convert.ToInt32(percent*sampleRate/ (chirpRate)));
            for (int i = 0; i < chirpLength; i++)
            {
                toReturn[i] = Math.Sin(phase + 2d * Math.PI * (-1 * (c / 2) * sampleInterval * i * sampleInterval * i + ((double)f1 + freqShift) * sampleInterval * i));
            }
            c = (f1 - f0) * (chirpRate) / (1- percent);
            for (int i = 0; i < toReturn.Length - chirpLength; i++)
            {
                toReturn[chirpLength + i] = -1*Math.Sin(phase + 2d * Math.PI * (c / 2d * sampleInterval * i * sampleInterval * i + ((double)f0 + freqShift) * sampleInterval * i));
            }
            chirpLength = sampleRate / (chirpRate);
            return toReturn;
        }

        /// <summary>
        /// Mirror of CreateDownUpChirpFlexible: it rises from f0 first, then falls from f1,
        /// negated, over the remainder.
        /// </summary>
        public double[] CreateUpDownChirpFlexible(int freqShift, double phase,double percent)
        {
            chirpLength = sampleRate / (chirpRate);
            double[] toReturn = new double[chirpLength];
            c = (f1 - f0) * (chirpRate) / percent;
            chirpLength = Math.Min(toReturn.Length, Convert.ToInt32(percent * sampleRate / (chirpRate)));
            for (int i = 0; i < chirpLength; i++)
            {
                toReturn[i] = Math.Sin(phase + 2d * Math.PI * (c / 2d * sampleInterval * i * sampleInterval * i + ((double)f0 + freqShift) * sampleInterval * i));
            }
            c = (f1 - f0) * (chirpRate) / (1-percent);
            for (int i = 0; i < toReturn.Length - chirpLength; i++)
            {
                toReturn[chirpLength + i] = -1 * Math.Sin(phase + 2d * Math.PI * (-1 * (c / 2) * sampleInterval * i * sampleInterval * i + ((double)f1 + freqShift) * sampleInterval * i));
            }
            chirpLength = sampleRate / (chirpRate);
            return toReturn;
        }

        /// <summary>
        /// Down-up symbol with an even split, used for the I/Q templates and ChirpSymTx.
        /// </summary>
        public double[] CreateAChirp(int _freqShift, double _phase)
        {
           return CreateDownUpChirpFlexible(_freqShift, _phase, 0.5d);
        }       
    }
}
