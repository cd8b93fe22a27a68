using System;
using MathNet.Numerics.Distributions;

namespace LongChat
{
    /// <summary>
    /// Makes length Gaussian samples, or length*upscale samples when upscale &gt; 1, by
    /// straight-line interpolation between length + 1 raw samples.
    /// </summary>
    class Noise
    {
        int length;  // must be integer
        int upscale;  // set upscale to 1 or 0 if no upsampling needed.
        Double mean;
        Double stdDev;
        public Double rmsNoisePower;


        double[] tempArray;      //use only as intermediate array for reading normal distribution function. 
        public double[] noiseArray;   // returns final noise array directly.  use that as section for bit resolved arrays, analogous with for Rx.

        public Noise(int _length, int _upscale, double _mean, double _stdDev)
        {
            length = _length;
            upscale = _upscale;
            mean = _mean;
            stdDev = _stdDev;

            rmsNoisePower = 0;

            // Output is then zeros whatever mean is, as many as the branch below gives, and
            // rmsNoisePower stays 0.
            if (stdDev == 0)   // Gaussianwhitenoise produces divide by zero.  
            {
                noiseArray = new double[upscale > 1 ? length * upscale : length];
                // do not compute rms noise power, and noise array = zeros, saving much execution time.
            }
            else
            {

                // make tempArray random.
                //take care, if upscale > 1, then take length + 1, so that we have sufficient samples to interpolate/upscale.

                if (upscale > 1)
                {
                    // The last output block ramps toward tempArray[i + 1], so one extra sample is
                    // needed; length 3 with upscale 4 draws 4 raw samples for 12 outputs.
                    tempArray = new double[length + 1];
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

                // Mean of squares, so a nonzero mean adds mean² to it. With length 0 and upscale 0
                // or 1 this is 0/0, giving NaN.
                rmsNoisePower /= tempArray.Length;


                // case upscale = 0 or 1,  just copy array.  rmsNoisePower already calculated, leave as it is.
                if (upscale == 0 || upscale == 1)
                {
                    // Same array object, not a copy.
                    noiseArray = tempArray;
                }
                else
                {
                    //  make noiseArray.  Fill in both at locations upscale*i, then interpolated inbetween.
                    noiseArray = new double[length * upscale];
                    for (int i = 0; i < length; i++)
                    {
                        noiseArray[i * upscale] = tempArray[i];
                        double step = tempArray[i + 1] - tempArray[i];
                        step /= upscale;
                        for (int k = 1; k < upscale; k++)
                        {
                            noiseArray[i * upscale + k] = tempArray[i] + step * k;
                        }
                    }
                    // Recomputed over the output, since the interpolated points change the average
                    // of squares.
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
