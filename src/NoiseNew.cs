using System;
using MathNet.Numerics.Distributions;

namespace LongChat
{
    /// <summary>
    /// Like Noise, but noiseArray always holds length samples; with upscale &gt; 1 fewer raw
    /// samples are drawn and interpolated between.
    /// </summary>
    class NoiseNew
    {
        public Double rmsNoisePower;
        double[] tempArray;      //use only as intermediate array for reading normal distribution function. 
        public double[] noiseArray;   // returns final noise array directly.  use that as section for bit resolved arrays, analogous with for Rx.


        public NoiseNew(int length, int upscale, double mean, double stdDev)
        {

            rmsNoisePower = 0;

            if (stdDev == 0)   // Gaussianwhitenoise produces divide by zero.  
            {
                noiseArray = new double[length];
                // do not compute rms noise power, and noise array = zeros, saving much execution time.
            }
            else
            {
                if (upscale > 1)
                {
                    // About length/upscale rounded up, plus one end point; length 8 with upscale 4
                    // gives 11/4 + 1 = 3 raw samples: outputs 0 and 4, and the end point of the
                    // ramp 5..7.
                    tempArray = new double[(length + upscale - 1) / upscale + 1];
                }
                else
                {
                    tempArray = new double[length];
                }

                Normal normalDistribution = new Normal(mean, stdDev);

                for (int i = 0; i < tempArray.Length; i++)
                {
                    tempArray[i] = normalDistribution.Sample();
                    rmsNoisePower += tempArray[i] * tempArray[i];
                }

                // Mean of squares of the raw samples; kept only when upscale is 0 or 1.
                rmsNoisePower /= tempArray.Length;


                // case upscale = 0 or 1,  just copy array.  rmsNoisePower already calculated, leave as it is.
                if (upscale == 0 || upscale == 1)
                {
                    noiseArray = tempArray;
                }
                else
                {
                    //  make noiseArray.  Fill in both at locations upscale*i, then interpolated inbetween.
                    noiseArray = new double[length];
                    for (int i = 0; i < tempArray.Length; i++)
                    {
                        // Stops once the output is full; with length 8 and upscale 4 this happens
                        // at i = 2, so the last raw sample only ends the previous ramp.
                        if (i*upscale >= length)
                            break;
                        noiseArray[i * upscale] = tempArray[i];
                        double step = tempArray[i + 1] - tempArray[i];
                        step /= upscale;
                        for (int k = 1; k < upscale; k++)
                        {
                            if (i * upscale + k == length)
                                break;
                            noiseArray[i * upscale + k] = tempArray[i] + step * k;
                        }
                    }
                    // Recomputed over the interpolated output, which has a different average of
                    // squares.
                    rmsNoisePower = 0;
                    for (int i = 0; i < noiseArray.Length; i++)
                    {
                        rmsNoisePower += noiseArray[i] * noiseArray[i];
                    }
                    rmsNoisePower /= noiseArray.Length;
                } // if upscale==0 || upscale==1
            }  // if noiseStdDev==0
        }    // NoiseArray
    }  // Noise
}
